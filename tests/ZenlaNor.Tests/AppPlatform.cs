using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ZenlaNor.Tests
{
    /// <summary>
    /// The platform part the tests share: the app's data folder (where the settings stand-in and
    /// the head's files live) and Xamarin.Forms initialised on Android's main thread.
    /// </summary>
    public static class AppPlatform
    {
        private static bool _started;

        public static void EnsureStarted()
        {
            if (_started)
                return;
            UseFreshDataFolder();
            // the head and the app register their services; both must be loaded before the scan
            _ = typeof(ZenlaNor.Droid.Services.ConfigFetcher).Assembly;
            _ = typeof(ZenlaNor.Api.BaseApi).Assembly;
            MainThread.Invoke(() => Forms.Init(new Android.App.Activity(), null));
            _started = true;
        }

        /// <summary>A fresh install: an empty data folder for the settings and the head's files.</summary>
        public static string UseFreshDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "zenlanor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("ZENLANOR_DATA_DIR", folder);
            // A fresh install is a new process: the app's copies of its session and state files start empty.
            foreach (var name in new[] { "_sessionData", "_stateData" })
                typeof(ZenlaNor.Helpers.SettingHelper).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // The app's GPS store (one a process) is the new folder's too, as the GPS tools pages open it by its path.
            DependencyService.RegisterSingleton<ZenlaNor.Interfaces.IGPSBreadCrumbRepository>(new ZenlaNor.Repositories.GPSBreadCrumbRepository());
            return folder;
        }

        public static T Service<T>() where T : class => DependencyService.Get<T>();
    }
}
