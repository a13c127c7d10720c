// Stand-in for Android's android.app.Activity (Mono.Android binding). Nothing draws it: the host calls its
// lifecycle through Instrumentation, as Android's test runner does, on the main looper's thread.
using System;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        readonly Application _application;
        Intent? _intent;

        public Activity()
        {
            _application = Application.For(this);
        }

        public Application Application => _application;

        public override Context ApplicationContext => _application;

        internal override Assembly PackageAssembly => GetType().Assembly;

        public virtual Intent? Intent
        {
            get => _intent ??= new Intent(Intent.ActionMain);
            set => _intent = value;
        }

        public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        public virtual void Finish()
        {
            // Only IsFinishing is set here, while on Android finish also makes the system pause,
            // stop and destroy the activity.
            IsFinishing = true;
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void RunOnUiThread(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        /// <summary>
        /// These lifecycle bases do nothing, and an override that skips its base call goes
        /// unnoticed here, while Android throws SuperNotCalledException.
        /// </summary>
        protected virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
            IsDestroyed = true;
        }

        protected virtual void OnNewIntent(Intent? intent)
        {
        }

        internal void PerformCreate(Bundle? savedInstanceState) => OnCreate(savedInstanceState);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformNewIntent(Intent? intent) => OnNewIntent(intent);
    }
}
