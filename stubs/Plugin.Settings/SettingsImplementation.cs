// Stand-in for the Xam.Plugins.Settings package (not served here): the file-backed store behind CrossSettings.Current.
// Values are kept as invariant-culture text in a flat JSON object; a value that does not parse as the
// type asked for reads as the default, as a mistyped preference does on the device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    internal class SettingsImplementation : ISettings
    {
        readonly object _lock = new object();
        readonly Dictionary<string, string> _values;

        public SettingsImplementation(string filePath)
        {
            FilePath = filePath;
            _values = Load(filePath);
        }

        public string FilePath { get; }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (_lock)
                return _values.TryGetValue(key, out var text) && text != null ? text : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            lock (_lock)
                return _values.TryGetValue(key, out var text) && bool.TryParse(text, out var value) ? value : defaultValue;
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            lock (_lock)
                return _values.TryGetValue(key, out var text)
                    && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value) => Store(key, value);

        public bool AddOrUpdateValue(string key, bool value) => Store(key, value ? "True" : "False");

        public bool AddOrUpdateValue(string key, int value) => Store(key, value.ToString(CultureInfo.InvariantCulture));

        bool Store(string key, string text)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("A settings key must not be empty.", nameof(key));
            lock (_lock)
            {
                if (_values.TryGetValue(key, out var old) && old == text)
                    return false;
                _values[key] = text;
                Save();
                return true;
            }
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var temp = FilePath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, FilePath, true);
        }

        static Dictionary<string, string> Load(string filePath)
        {
            if (!File.Exists(filePath))
                return new Dictionary<string, string>();
            try
            {
                return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath))
                    ?? new Dictionary<string, string>();
            }
            catch (JsonException ex)
            {
                Console.Error.WriteLine($"[Plugin.Settings] {filePath} is not readable settings JSON, starting empty: {ex.Message}");
                return new Dictionary<string, string>();
            }
        }
    }
}
