// Stand-in for the Xam.Plugins.Settings package (not served here): only the members the app calls.
// Values persist to settings.json in the app's data folder: $ZENLANOR_DATA_DIR if set, else
// LocalApplicationData/ZenlaNor. Every write saves the file, so a value written is read back after a restart.
// The folder is looked up on each access of Current, so a test can point a run at its own folder.
using System;
using System.IO;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly object _lock = new object();
        static SettingsImplementation _current;

        public static ISettings Current
        {
            get
            {
                var path = Path.Combine(DataDirectory, "settings.json");
                lock (_lock)
                {
                    if (_current == null || _current.FilePath != path)
                        _current = new SettingsImplementation(path);
                    return _current;
                }
            }
        }

        static string DataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ZENLANOR_DATA_DIR");
                if (!string.IsNullOrWhiteSpace(dir))
                    return dir;
                var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(local))
                    local = AppContext.BaseDirectory;
                return Path.Combine(local, "ZenlaNor");
            }
        }
    }
}
