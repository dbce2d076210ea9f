// Stand-in for the Plugin.Settings package (Xam.Plugins.Settings): the device's key-value store.
// Values are kept in the JSON file named by the environment variable IXVOVEL_SETTINGS_FILE, so a
// restarted app finds them; with the variable unset they live in memory only.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> implementation = new Lazy<ISettings>(() => new SettingsStore(Environment.GetEnvironmentVariable("IXVOVEL_SETTINGS_FILE")));

        public static ISettings Current => implementation.Value;
    }

    class SettingsStore : ISettings
    {
        readonly string path;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public SettingsStore(string path)
        {
            this.path = string.IsNullOrEmpty(path) ? null : path;
            if (this.path != null && File.Exists(this.path))
                values = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(this.path)) ?? values;
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (values)
                return values.TryGetValue(key, out var value) && value != null ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (values)
            {
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                if (path != null)
                    File.WriteAllText(path, JsonConvert.SerializeObject(values));
            }
            return true;
        }
    }
}
