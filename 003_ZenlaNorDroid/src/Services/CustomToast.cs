/*
 * Android toast implementation of ICustomToast, registered with the Forms DependencyService.
 * Toasts use the application context, so no activity is needed, and HideKeyboard does nothing
 * here.
 */
using Android.Widget;
using ZenlaNor.Droid.Services;
using ZenlaNor.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(CustomToast))]
namespace ZenlaNor.Droid.Services
{
    public class CustomToast : ICustomToast
    {
        public void LongAlert(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();
        }

        public void ShortAlert(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show();
        }

        public void HideKeyboard()
        {
            // No soft keyboard is shown on this host.
        }
    }
}
