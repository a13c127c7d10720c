// Stand-in for Android's android.widget.Toast (Mono.Android binding): Show prints the text ("[Toast] ...")
// and keeps it in Shown, in the order shown, for a host or test to read.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        static readonly object _lock = new object();
        static readonly List<string> _shown = new List<string>();

        readonly string _text;

        Toast(string text, ToastLength duration)
        {
            _text = text;
            Duration = duration;
        }

        /// <summary>The texts of the toasts shown so far (stand-in only).</summary>
        public static IReadOnlyList<string> Shown
        {
            get { lock (_lock) return _shown.ToArray(); }
        }

        public ToastLength Duration { get; set; }

        public static Toast MakeText(Context context, string? text, ToastLength duration)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            return new Toast(text ?? "", duration);
        }

        public virtual void Show()
        {
            lock (_lock)
                _shown.Add(_text);
            Console.WriteLine($"[Toast{(Duration == ToastLength.Long ? " long" : "")}] {_text}");
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }
}
