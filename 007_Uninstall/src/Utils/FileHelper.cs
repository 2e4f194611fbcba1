using System;
using System.IO;
using Microsoft.Win32;
using Torlavex.AppBase;
using TorlaVex.Config;

namespace Uninstall.Utils
{
    public static class FileHelper
    {
        /// <summary>
        /// True when the file is gone afterwards, also when it never existed.
        /// </summary>
        public static bool TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// 读取主程序记录的用户信息是否为会员：<paramref name="registryPath"/> + ProgIdPrefix 下的 IsVip 值。
        /// A missing or unreadable value counts as not VIP.
        /// </summary>
        public static bool GetUserMessageIsVip(string registryPath)
        {
            try
            {
                return bool.TryParse(Registry.GetValue(registryPath + AccountConfig.ProgIdPrefix, "IsVip", null)?.ToString(), out bool isVip) && isVip;
            }
            catch { return false; }
        }

        /// <summary>
        /// 是否属于卸载挽留实验的 b 组（主程序 UninstallVIP 用同一实验）。
        /// </summary>
        public static bool IsRoleDejude()
        {
            try
            {
                return AppManager.Current.ABTest.IsRole("UninstallRetentionTest_0625", "b");
            }
            catch { return false; }
        }
    }
}
