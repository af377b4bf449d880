// Stand-in for the Xamarin settings plug-in (Plugin.Settings), which the NuGet registry here does
// not serve. It holds only the members that KeyValueStoreService calls. Every value is kept in one
// file under the user's local application-data folder, written culture-invariantly, so that a
// second process reads back what the first stored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static Settings Current { get; } = new Settings(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Plugin.Settings",
            "settings.txt"));
    }

    public class Settings
    {
        private readonly object locker = new object();
        private readonly string path;

        public Settings(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Returns false when the key already holds this value, true when the value was written.
        /// </summary>
        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (locker)
            {
                var values = Load();
                var text = Convert.ToString(value, CultureInfo.InvariantCulture);
                if (values.TryGetValue(key, out var stored) && stored == text)
                    return false;

                values[key] = text;
                Save(values);
                return true;
            }
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (locker)
            {
                if (Load().TryGetValue(key, out var text))
                    return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);

                return defaultValue;
            }
        }

        public void Remove(string key)
        {
            lock (locker)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }

        public void Clear()
        {
            lock (locker)
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
        }

        // One line a key: the escaped key, a tab, the escaped value.
        private Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(path))
                return values;

            foreach (var line in File.ReadAllLines(path))
            {
                var tab = line.IndexOf('\t');
                values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
            }

            return values;
        }

        private void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var lines = new List<string>();
            foreach (var pair in values)
                lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
            File.WriteAllLines(path, lines);
        }
    }
}
