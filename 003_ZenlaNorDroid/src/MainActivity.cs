/*
 * Android launcher activity that starts the Xamarin.Forms app. It initialises Forms, hands the app
 * the package's version name and code, and passes on whether the launch intent came from a
 * notification. It also claims two HTTPS app-link paths.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace ZenlaNor.Droid
{
    /// <summary>
    /// SingleTask keeps one instance, so a link opened while the app runs reaches this activity as
    /// a new intent instead of starting a second copy. The listed configuration changes are handled
    /// in place, so rotating the screen does not recreate the activity.
    /// </summary>
    [Activity(Label = "ZenlaNor", MainLauncher = true, LaunchMode = LaunchMode.SingleTask,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "https", DataHost = "auth.staging.example", DataPathPrefix = "/complete-registration")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "https", DataHost = "www.staging.example", DataPathPrefix = "/password-reset.aspx")]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public const string IsFromNotificationExtra = "isFromNotification";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Forms must be initialised before LoadApplication creates the App.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            var packageInfo = PackageManager.GetPackageInfo(PackageName, 0);
            App.SetVersion(packageInfo.VersionName);
            App.SetBuild(packageInfo.LongVersionCode.ToString());

            // A missing intent or a missing extra both mean false.
            bool isFromNotification = Intent?.GetBooleanExtra(IsFromNotificationExtra, false) ?? false;
            LoadApplication(new App(isFromNotification));
        }
    }
}
