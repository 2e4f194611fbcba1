using System;
using System.ComponentModel;

namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// 任务状态
    /// </summary>
    public enum TaskState
    {
        /// <summary>
        /// 无
        /// </summary>
        [Description("无")]
        None,
        /// <summary>
        /// 加载中
        /// </summary>
        [Description("加载中")]
        Loading,
        /// <summary>
        /// 加载完成
        /// </summary>
        [Description("加载完成")]
        Loaded,
        /// <summary>
        /// 加载失败
        /// </summary>
        [Description("加载失败")]
        LoadFailed,
        /// <summary>
        /// 等待中
        /// </summary>
        [Description("等待中")]
        Waiting,
        /// <summary>
        /// 执行中
        /// </summary>
        [Description("执行中")]
        Executing,
        /// <summary>
        /// 执行成功
        /// </summary>
        [Description("执行成功")]
        ExecuteSucceed,
        /// <summary>
        /// 执行失败
        /// </summary>
        [Description("执行失败")]
        ExecuteFailed,
    }
}
