// Stand-in for Android's android.content.Intent (Mono.Android binding): an action, a data URI and extras.
using System;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        Bundle? _extras;

        public Intent()
        {
        }

        public Intent(string? action)
        {
            Action = action;
        }

        public Intent(string? action, Android.Net.Uri? uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            // The packageContext is ignored and Component holds the Type itself, while on Android
            // it is a ComponentName built from the context's package and the class's name.
            Component = type;
        }

        public string? Action { get; set; }
        public Android.Net.Uri? Data { get; set; }
        public string? DataString => Data?.ToString();
        /// <summary>The activity class named by the Intent(Context, Type) constructor.</summary>
        public Type? Component { get; }
        public Bundle? Extras => _extras == null ? null : new Bundle(_extras);

        public bool HasExtra(string? name) => _extras != null && _extras.ContainsKey(name);

        public Intent PutExtra(string? name, string? value)
        {
            Writable.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string? name, bool value)
        {
            Writable.PutBoolean(name, value);
            return this;
        }

        public Intent PutExtra(string? name, int value)
        {
            Writable.PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string? name, long value)
        {
            Writable.PutLong(name, value);
            return this;
        }

        public string? GetStringExtra(string? name) => _extras?.GetString(name);
        public bool GetBooleanExtra(string? name, bool defaultValue) => _extras == null ? defaultValue : _extras.GetBoolean(name, defaultValue);
        public int GetIntExtra(string? name, int defaultValue) => _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);
        public long GetLongExtra(string? name, long defaultValue) => _extras == null ? defaultValue : _extras.GetLong(name, defaultValue);

        Bundle Writable => _extras ??= new Bundle();
    }
}
