// Stand-in for Android's android.net.Uri (Mono.Android binding): Parse keeps the text as given and reads
// its parts from it.
using System;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString)
        {
            return new StringUri(uriString ?? throw new ArgumentNullException(nameof(uriString)));
        }

        public abstract string? Scheme { get; }
        public abstract string? Host { get; }
        public abstract string? Path { get; }
        public abstract string? Query { get; }

        sealed class StringUri : Uri
        {
            readonly string _text;
            readonly System.Uri? _parsed;

            public StringUri(string text)
            {
                _text = text;
                System.Uri.TryCreate(text, UriKind.Absolute, out _parsed);
            }

            public override string? Scheme => _parsed?.Scheme ?? (_text.IndexOf(':') > 0 ? _text.Substring(0, _text.IndexOf(':')) : null);
            public override string? Host => _parsed != null && _parsed.Host.Length > 0 ? _parsed.Host : null;
            /// <summary>
            /// Path and Query keep System.Uri's percent-encoding, while Android's getPath and
            /// getQuery return decoded text.
            /// </summary>
            public override string? Path => _parsed?.AbsolutePath ?? _text;
            public override string? Query => _parsed != null && _parsed.Query.Length > 1 ? _parsed.Query.Substring(1) : null;

            public override string ToString() => _text;
        }
    }
}
