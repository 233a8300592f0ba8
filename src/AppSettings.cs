using System.IO.IsolatedStorage;

namespace HackerNewsReader
{
    /// <summary>
    /// Static wrapper over the application's isolated storage settings; every write is persisted
    /// immediately.
    /// </summary>
    public class AppSettings
    {
        // Our isolated storage settings
        private static readonly IsolatedStorageSettings _isolatedStore;

        /// Static member constructor
        static AppSettings()
        {
            try
            {
                _isolatedStore = IsolatedStorageSettings.ApplicationSettings;
            }
            catch (System.Exception)
            {
            }
        }

        /// Update a setting value for our application
        public static void AddOrUpdateValue(string key, object value)
        {
            if (_isolatedStore.Contains(key))
            {
                if (_isolatedStore[key] != value)
                {
                    _isolatedStore[key] = value;
                }
            }
            else
            {
                _isolatedStore.Add(key, value);
            }

            // Save runs on every call, even when the stored value was left unchanged.
            _isolatedStore.Save();
        }

        /// Remove a value by its key in our settings
        public static bool Remove(string key)
        {
            // Checked first so a missing key reports false without touching the store.
            if (!_isolatedStore.Contains(key))
            {
                return false;
            }

            bool removed = _isolatedStore.Remove(key);
            _isolatedStore.Save();
            return removed;
        }

        /// Get a setting value or default if the key does not exist
        public static T GetValueOrDefault<T>(string key, T defaultValue)
        {
            T value;

            if (_isolatedStore.Contains(key))
            {
                // The cast throws if the stored value's type differs from T.
                value = (T)_isolatedStore[key];
            }
            else
            {
                value = defaultValue;
            }

            return value;
        }
    }
}
