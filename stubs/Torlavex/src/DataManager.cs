// Stand-in for the maker's local data services (Torlavex.AppBase.IStore/LocalStore/StoreEx and
// Torlavex.AppBase.Data.DataManager): a key-value store kept as one JSON file in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Torlavex.AppBase
{
    public interface IStore
    {
        bool Has(string key);

        T Get<T>(string key);

        void Set<T>(string key, T value);

        bool TryGet<T>(string key, out T value);

        bool Delete(string key);
    }

    /// <summary>Key-value store saved as JSON (one object, key to value) in <see cref="FilePath"/>.</summary>
    public class LocalStore : IStore
    {
        private readonly object _lock = new object();
        private Dictionary<string, JToken> _values;

        public LocalStore(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public bool Has(string key)
        {
            lock (_lock)
            {
                return Values.ContainsKey(key);
            }
        }

        /// <summary>The stored value, or default(T) when the key is missing.</summary>
        public T Get<T>(string key)
        {
            TryGet(key, out T value);
            return value;
        }

        public void Set<T>(string key, T value)
        {
            lock (_lock)
            {
                Values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save();
            }
        }

        public bool TryGet<T>(string key, out T value)
        {
            lock (_lock)
            {
                if (Values.TryGetValue(key, out var token))
                {
                    try
                    {
                        value = token.ToObject<T>();
                        return true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            value = default;
            return false;
        }

        public bool Delete(string key)
        {
            lock (_lock)
            {
                if (!Values.Remove(key))
                {
                    return false;
                }
                Save();
                return true;
            }
        }

        private Dictionary<string, JToken> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, JToken>();
                    if (File.Exists(FilePath))
                    {
                        try
                        {
                            _values = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) ?? _values;
                        }
                        catch (JsonException)
                        {
                        }
                    }
                }
                return _values;
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(_values, Formatting.Indented));
        }
    }

    public static class StoreEx
    {
        public static bool TryGet<T>(this IStore store, string key, out T value)
        {
            return store.TryGet<T>(key, out value);
        }

        /// <summary>Sets the value; false (and onError called) when it could not be saved.</summary>
        public static bool TrySet<T>(this IStore store, string key, T value, Action<Exception> onError = null)
        {
            try
            {
                store.Set(key, value);
                return true;
            }
            catch (Exception ex)
            {
                onError?.Invoke(ex);
                return false;
            }
        }

        /// <summary>The stored value, or getDefault() (default(T) without it) when there is none.</summary>
        public static T GetOrDefault<T>(this IStore store, string key, Func<T> getDefault = null)
        {
            if (store.TryGet(key, out T value))
            {
                return value;
            }
            return getDefault == null ? default : getDefault();
        }
    }
}

namespace Torlavex.AppBase.Data
{
    public class DataManager
    {
        public DataManager()
        {
            DataDir = AppManager.Current.DataDir;
            LocalStore = new LocalStore(Path.Combine(DataDir, "LocalStore.json"));
        }

        public string DataDir { get; }

        public IStore LocalStore { get; }
    }
}
