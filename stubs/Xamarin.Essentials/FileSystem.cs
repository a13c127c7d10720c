// Stand-in for Xamarin.Essentials (reference build only for this target): only the members the app calls.
// The app's data folder is $ZENLANOR_DATA_DIR if set, else LocalApplicationData/ZenlaNor (as the other stand-ins use);
// AppDataDirectory is that folder; CacheDirectory is its cache/ folder, created on first use.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string CacheDirectory
        {
            get
            {
                var dir = Path.Combine(AppDataDirectory, "cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string AppDataDirectory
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
