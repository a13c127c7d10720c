// Stand-in for Android's android.app.Instrumentation (Mono.Android binding): the calls through which a host
// drives an activity's lifecycle.
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Instrumentation : Java.Lang.Object
    {
        public void CallActivityOnCreate(Activity activity, Bundle? icicle) => Check(activity).PerformCreate(icicle);
        public void CallActivityOnStart(Activity activity) => Check(activity).PerformStart();
        public void CallActivityOnResume(Activity activity) => Check(activity).PerformResume();
        public void CallActivityOnPause(Activity activity) => Check(activity).PerformPause();
        public void CallActivityOnStop(Activity activity) => Check(activity).PerformStop();
        public void CallActivityOnDestroy(Activity activity) => Check(activity).PerformDestroy();

        public void CallActivityOnNewIntent(Activity activity, Intent? intent)
        {
            // This stub replaces the activity's Intent before OnNewIntent runs, while on Android
            // getIntent keeps the original intent unless the activity calls setIntent.
            Check(activity).Intent = intent;
            activity.PerformNewIntent(intent);
        }

        static Activity Check(Activity activity)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));
            if (!Looper.MainLooper.IsCurrentThread)
                throw new InvalidOperationException("An activity's lifecycle runs on the main thread (post it to Looper.MainLooper).");
            return activity;
        }
    }
}
