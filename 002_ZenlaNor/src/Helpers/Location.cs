/*
 * Decides whether GPS location can be used: first the location permission through
 * CrossPermissions, then whether the geolocator is supported, available and enabled.
 * CheckAvailable lets the caller choose whether to ask for permission and whether to show alerts.
 * CheckAvailableForTracking always asks and always alerts, with messages worded for after a
 * punch-in. Alerts need Application.Current.MainPage to be set.
 */
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.Helpers
{
    public static class Location
    {
        public static async Task<bool> CheckAvailable(bool requestPermission, bool alertUnavailable = false)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();

            if (status != PermissionStatus.Granted)
            {
                // Without requestPermission, any status other than Granted fails at once. With it,
                // the user's answer to the prompt replaces the checked status.
                if (requestPermission)
                    status = await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();

                if (status != PermissionStatus.Granted)
                {
                    if (alertUnavailable)
                        await Application.Current.MainPage.DisplayAlert("", "Unable to obtain GPS location. Please go to your device's location settings and ensure permission is granted to ZenlaNor.", "Ok");

                    return false;
                }
            }

            // Reached only with permission granted. It still fails when the device has no
            // geolocation or location services are switched off.
            var geolocator = CrossGeolocator.Current;

            // Check GPS availability
            if (!CrossGeolocator.IsSupported || !geolocator.IsGeolocationAvailable || !geolocator.IsGeolocationEnabled)
            {
                if (alertUnavailable)
                    await Application.Current.MainPage.DisplayAlert("", "Unable to obtain GPS location. Please enable location services in your device settings.", "Ok");

                return false;
            }

            return true;
        }

        public static async Task<bool> CheckAvailableForTracking()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();

            if (status != PermissionStatus.Granted)
            {
                // The explanation alert is shown before the system prompt, and only when the
                // platform reports that a rationale should be shown.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                {
                    await Application.Current.MainPage.DisplayAlert("", "ZenlaNor needs access to location for this operation.", "Ok");
                }

                status = await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();

                if (status != PermissionStatus.Granted)
                {
                    await Application.Current.MainPage.DisplayAlert("", "Punched In, but unable to start GPS Tracking. Please go to your device's location settings and ensure permission is granted to ZenlaNor and re-open app.", "Ok");

                    return false;
                }
            }

            // Failing this device check shows the same message as a denied permission, so the user
            // cannot tell the two causes apart.
            var geolocator = CrossGeolocator.Current;
            // Check GPS availability
            if (!CrossGeolocator.IsSupported || !geolocator.IsGeolocationAvailable || !geolocator.IsGeolocationEnabled)
            {
                await Application.Current.MainPage.DisplayAlert("", "Punched In, but unable to start GPS Tracking. Please go to your device's location settings and ensure permission is granted to ZenlaNor and re-open app.", "Ok");
                return false;
            }

            return true;
        }
    }
}
