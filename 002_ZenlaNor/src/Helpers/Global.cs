/*
 * Collects device and app details once, in the static constructor that runs on the first access to
 * Global. It keeps both the DeviceInfo object and its JSON serialization so later callers reuse
 * the same values.
 */
using Newtonsoft.Json;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Core;
using Plugin.DeviceInfo;
using Xamarin.Forms;


namespace ZenlaNor.Helpers
{
    public static class Global
    {
        #region Properties
        public static DeviceInfo DeviceInfo { get; }
        public static string DeviceInfoJson { get; }
        #endregion

        #region Constructors
        static Global()
        {
            var config = DependencyService.Get<IConfigFetcher>();
            string guid = config.GetInstallGuid();
            // An install GUID already returned by the config fetcher is reused, and a new one is
            // created only when none exists. IConfigFetcher must be registered with
            // DependencyService before Global is first touched.
            if (guid == null)
                guid = config.CreateInstallGuid();
            DeviceInfo = new DeviceInfo {
                AppPlatform = CrossDeviceInfo.Current.Platform.ToString(),
                OSVersion =  CrossDeviceInfo.Current.Version,
                Version = CrossDeviceInfo.Current.VersionNumber.ToString(),
                Device = CrossDeviceInfo.Current.DeviceName,
                Model = CrossDeviceInfo.Current.Model,
                Product = CrossDeviceInfo.Current.Manufacturer,
                ReleaseVersion = CrossDeviceInfo.Current.AppVersion,
                AppInstallationGUID = guid,
                DeviceName = CrossDeviceInfo.Current.DeviceName
            };
            DeviceInfoJson = JsonConvert.SerializeObject(DeviceInfo);
        }
        #endregion
    }
}
