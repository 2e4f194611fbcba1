/*
 * Persists small settings as key=value lines in a file in the user's temp folder, named after the
 * application's exe, with an in-memory dictionary in front of it. Set fills the dictionary from
 * the file when it is empty, stores the value as text and then rewrites the whole file. Get
 * answers from the dictionary and reloads the file only for a key it does not hold. Get<T>
 * converts the stored text and returns the caller's default on any failure, and every file error
 * is swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Uninstall.Utils;

namespace Uninstall.Configs
{
    /// <summary>
    /// 临时配置文件
    /// </summary>
    public class TempConfig
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static TempConfig Instance => SingleInstanceBuilder<TempConfig>.Get();
        /// <summary>
        /// 已认领(卸载覆盖安装)个数
        /// </summary>
        public int ClaimedCount
        {
            // Reads go through Get<T>, so a missing key or text that is not an int returns the
            // literal default. Writes go through Set, which rewrites the file straight away.
            get => this.Get("ClaimedCount", 86701);
            set => this.Set("ClaimedCount", value);
        }
        /// <summary>
        /// 配置文件的路径,临时目录
        /// </summary>
        public string ConfigFileName => Path.Combine(Path.GetTempPath(), AppInfo.Instance.AppExeName + "000" + ".cfg");

        /// <summary>
        /// 键值对
        /// </summary>
        private readonly Dictionary<string, string> _cache = new Dictionary<string, string>();

        /// <summary>
        /// 加载信息
        /// </summary>
        protected void Load()
        {
            // Merges the file's entries into the cache without clearing it first, so keys found in
            // the file overwrite cached ones. A missing or unreadable file leaves the cache
            // unchanged.
            try
            {
                foreach (var line in File.ReadAllLines(ConfigFileName))
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    // The line is split on every '=' but only the first two pieces are used. For
                    // example, "a=b=c" stores key "a" with value "b", and a line without '=' is
                    // skipped.
                    var values = line.Split('=');
                    if (values.Length >= 2)
                    {
                        var key = values[0];
                        if (string.IsNullOrWhiteSpace(key))
                            continue;
                        var value = values[1];
                        _cache[key] = value;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        protected void Save()
        {
            // An empty cache is filled from the file first. If it is still empty, nothing is
            // written, so Save never creates an empty file.
            if (_cache.Count == 0)
                Load();
            if (_cache.Count == 0)
                return;
            try
            {
                var lines = _cache.Select(p => p.Key + "=" + p.Value);
                var text = string.Join(Environment.NewLine, lines);
                File.WriteAllText(ConfigFileName, text, Encoding.UTF8);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 添加或更改
        /// </summary>
        protected void Set<T>(string key, T value)
        {
            // Loading before the first write keeps the file's other entries, because Save rewrites
            // the whole file from the cache.
            if (_cache.Count == 0)
                Load();
            if (string.IsNullOrWhiteSpace(key))
                return;
            // Concatenating with an empty string turns null into "" and any other value into its
            // ToString text.
            _cache[key] = value + "";
            Save();
        }

        /// <summary>
        /// 获取
        /// </summary>
        protected string Get(string key)
        {
            try
            {
                // Once a key is cached, its value is never refreshed from the file. Only a missing
                // key triggers a reload.
                if (!_cache.ContainsKey(key))
                {
                    Load();
                }
                return _cache.ContainsKey(key) ? _cache[key] : null;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// 获取值
        /// </summary>
        protected T Get<T>(string key, T defaultValue)
        {
            try
            {
                var value = Get(key);
                var type = typeof(T);
                // Enums accept either numeric text such as "2" or a member name. A null value
                // fails both, and the catch returns the default.
                if (type.IsEnum)
                {
                    if (int.TryParse(value, out int r))
                        return (T)Enum.ToObject(type, r);
                    return (T)Enum.Parse(type, value);
                }
                // For a value type such as int, a missing key gives null, which ChangeType rejects
                // with an exception, so the default is returned.
                return (T)Convert.ChangeType(value, type);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Removes the file but keeps the cache, so a later Set writes the cached entries back to
        /// disk.
        /// </summary>
        public void Delete()
        {
            try
            {
                File.Delete(ConfigFileName);
            }
            catch
            {
            }
        }
    }
}
