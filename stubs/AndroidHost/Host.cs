// Stand-in for the Android system's part in starting the app: it makes the launcher activity
// (ZenlaNor.Droid.MainActivity), runs its lifecycle on the main thread as Android does, hands it
// app links as VIEW intents, gives it the push token Firebase would, and reports each page the app shows. Nothing is drawn.
using System;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZenlaNor.Droid;
using ZenlaNor.Droid.Services;
using FormsApplication = Xamarin.Forms.Application;

namespace AndroidHost
{
    public static class Host
    {
        private static readonly Instrumentation _instrumentation = new Instrumentation();

        /// <summary>Raised on the main thread each time the app shows a page.</summary>
        public static event Action<Page> PageShown;

        public static MainActivity Activity { get; private set; }

        /// <summary>Launches MainActivity: OnCreate, OnStart, OnResume, on the main thread.</summary>
        public static MainActivity Launch(string link = null, bool fromNotification = false)
        {
            return MainThread.Invoke(() =>
            {
                var activity = new MainActivity { Intent = LaunchIntent(link, fromNotification) };
                _instrumentation.CallActivityOnCreate(activity, null);
                FormsApplication.Current.PageAppearing += (s, page) =>
                {
                    if (!(page is NavigationPage))
                        PageShown?.Invoke(page);
                };
                _instrumentation.CallActivityOnStart(activity);
                _instrumentation.CallActivityOnResume(activity);
                Activity = activity;
                // Firebase gives a fresh install its push token on the first start.
                if (string.IsNullOrEmpty(ZenlaNor.Helpers.SettingHelper.PushToken))
                    new PushMessagingService().OnNewToken("fcm-" + Guid.NewGuid().ToString("N"));
                return activity;
            });
        }

        /// <summary>Firebase gives the device a new push token.</summary>
        public static void NewPushToken(string token)
        {
            MainThread.Invoke(() => new PushMessagingService().OnNewToken(token));
        }

        /// <summary>The user closes the app: OnPause, OnStop, OnDestroy.</summary>
        public static void Finish()
        {
            if (Activity == null)
                return;
            MainThread.Invoke(() =>
            {
                _instrumentation.CallActivityOnPause(Activity);
                _instrumentation.CallActivityOnStop(Activity);
                _instrumentation.CallActivityOnDestroy(Activity);
            });
            Activity = null;
        }

        /// <summary>Hands a running app a link, as Android does when the user opens one.</summary>
        public static void OpenLink(string link)
        {
            MainThread.Invoke(() => _instrumentation.CallActivityOnNewIntent(Activity, LaunchIntent(link, false)));
        }

        /// <summary>The user leaves the app and comes back: OnPause/OnStop, then OnStart/OnResume.</summary>
        public static void SendToBackgroundAndBack()
        {
            MainThread.Invoke(() =>
            {
                _instrumentation.CallActivityOnPause(Activity);
                _instrumentation.CallActivityOnStop(Activity);
                _instrumentation.CallActivityOnStart(Activity);
                _instrumentation.CallActivityOnResume(Activity);
            });
        }

        public static void Back()
        {
            MainThread.Invoke(() => Activity.OnBackPressed());
        }

        private static Intent LaunchIntent(string link, bool fromNotification)
        {
            var intent = link == null
                ? new Intent(Intent.ActionMain)
                : new Intent(Intent.ActionView, Android.Net.Uri.Parse(link));
            if (fromNotification)
            {
                intent.PutExtra(MainActivity.IsFromNotificationExtra, true);
            }
            return intent;
        }
    }
}
