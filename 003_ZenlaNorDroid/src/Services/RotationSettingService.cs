/*
 * Android IRotationSettingService registered with DependencyService: enabling lets the sensor
 * choose the orientation, while disabling locks the screen to portrait.
 */
using Android.Content.PM;
using ZenlaNor.Droid.Services;
using ZenlaNor.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(RotationSettingService))]
namespace ZenlaNor.Droid.Services
{
    public class RotationSettingService : IRotationSettingService
    {
        public void EnableRotation()
        {
            SetOrientation(ScreenOrientation.Sensor);
        }

        public void DisableRotation()
        {
            SetOrientation(ScreenOrientation.Portrait);
        }

        private static void SetOrientation(ScreenOrientation orientation)
        {
            // Forms.Context is the activity given to Forms.Init; when it is not an activity, the
            // call does nothing.
            if (Xamarin.Forms.Forms.Context is Android.App.Activity activity)
            {
                activity.RequestedOrientation = orientation;
            }
        }
    }
}
