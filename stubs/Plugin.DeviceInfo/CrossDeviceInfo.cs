// Stand-in for the Xam.Plugin.DeviceInfo package (not served here): only the members the app calls.
// Plain values: an Android 13 phone (the platform this build stands in for) named after the machine; the app
// version is the entry assembly's.
using System;
using System.Reflection;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        static readonly Lazy<IDeviceInfo> _current = new Lazy<IDeviceInfo>(() => new DeviceInfoImplementation());

        public static IDeviceInfo Current => _current.Value;
    }

    internal class DeviceInfoImplementation : IDeviceInfo
    {
        public DeviceInfoImplementation()
        {
            VersionNumber = new Version(13, 0);
            Version = "13";
            var entry = Assembly.GetEntryAssembly()?.GetName();
            AppVersion = entry?.Version?.ToString() ?? "1.0.0.0";
        }

        public Platform Platform => Platform.Android;
        public string Version { get; }
        public Version VersionNumber { get; }
        public string DeviceName => Environment.MachineName;
        public string Model => "Stand-in device";
        public string Manufacturer => "ZenlaNor stand-in";
        public string AppVersion { get; }
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android,
        iOS
    }

    public interface IDeviceInfo
    {
        Platform Platform { get; }
        string Version { get; }
        Version VersionNumber { get; }
        string DeviceName { get; }
        string Model { get; }
        string Manufacturer { get; }
        string AppVersion { get; }
    }
}
