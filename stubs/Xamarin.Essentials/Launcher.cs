// Stand-in for Xamarin.Essentials (the served 1.8.1 package has only its reference build for this target, whose
// members throw NotImplementedInReferenceAssemblyException): only the members the app calls.
// There is no browser or dialer here: Launcher and Browser record each URI they are asked to open (Opened) and
// print it to the console.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        static readonly OpenedUris _opened = new OpenedUris("Launcher");

        /// <summary>Every URI the app asked to open, oldest first.</summary>
        public static IReadOnlyList<Uri> Opened => _opened.Snapshot();

        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));
            return OpenAsync(new Uri(uri));
        }

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            _opened.Add(uri, null);
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        static readonly OpenedUris _opened = new OpenedUris("Browser");

        /// <summary>Every URI the app asked the browser to open, oldest first.</summary>
        public static IReadOnlyList<Uri> Opened => _opened.Snapshot();

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));
            _opened.Add(new Uri(uri), launchMode.ToString());
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    internal class OpenedUris
    {
        readonly string _source;
        readonly List<Uri> _uris = new List<Uri>();

        public OpenedUris(string source)
        {
            _source = source;
        }

        public void Add(Uri uri, string detail)
        {
            lock (_uris)
                _uris.Add(uri);
            Console.WriteLine($"[{_source}] open {uri.OriginalString}{(detail == null ? "" : " (" + detail + ")")}");
        }

        public IReadOnlyList<Uri> Snapshot()
        {
            lock (_uris)
                return _uris.ToArray();
        }
    }
}
