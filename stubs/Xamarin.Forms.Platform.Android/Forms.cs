// Stand-in for Xamarin.Forms.Platform.Android's Forms class (no Android workload or renderers here): Init does
// the platform's part: Device.PlatformServices (main-thread dispatch on Android's main looper, timers, named
// sizes and colors, RuntimePlatform "Android", assemblies, hashes, streams, opening URIs, quitting),
// Device.Info, the idiom, the system styles (ISystemResourcesProvider), then the scan for [assembly: Dependency]
// and [assembly: ExportFont], and the dialogs (Dialogs). All of it before the app makes its Application.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object _lock = new object();
        static readonly List<Uri> _openedUris = new List<Uri>();

        public static bool IsInitialized { get; private set; }

        public static Context? Context { get; private set; }

        /// <summary>The URIs the app asked the platform to open (Device.OpenUri), in order (stand-in only).</summary>
        public static IReadOnlyList<Uri> OpenedUris
        {
            get { lock (_lock) return _openedUris.ToArray(); }
        }

        public static void Init(Context activity, Bundle? bundle)
        {
            Context = activity ?? throw new ArgumentNullException(nameof(activity));
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportFontAttribute) });
            Dialogs.Subscribe();
            IsInitialized = true;
        }

        internal static void RecordOpenedUri(Uri uri)
        {
            lock (_lock)
                _openedUris.Add(uri);
            Console.WriteLine($"[OpenUri] {uri}");
        }
    }
}
