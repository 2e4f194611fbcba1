using System;

namespace Uninstall.Utils
{
    /// <summary>
    /// 单例构建器：每个类型一个实例，首次访问时创建。
    /// </summary>
    public static class SingleInstanceBuilder<T> where T : class, new()
    {
        /// <summary>
        /// In Lazy's default mode only one thread runs the factory.
        /// </summary>
        private static readonly Lazy<T> _instance = new Lazy<T>(() => new T());

        public static T Get()
        {
            return _instance.Value;
        }
    }
}
