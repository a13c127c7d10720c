using Xamarin.Forms;
using ZenlaNor.Helpers;
using ZenlaNor.ViewModels;

namespace ZenlaNor.Droid.Services
{
    /// <summary>
    /// Receives the device's push token (on a device, the app's FirebaseMessagingService; Firebase
    /// is not served here, so the host hands it the token the device was given).
    /// </summary>
    public class PushMessagingService
    {
        /// <summary>
        /// Called on the first start and whenever the device's token changes; a signed-in user's
        /// registration is updated with the new token.
        /// </summary>
        public void OnNewToken(string token)
        {
            SettingHelper.PushToken = token;
            MessagingCenter.Send<object>(this, DashboardViewModel.PushTokenRefreshedMessage);
        }
    }
}
