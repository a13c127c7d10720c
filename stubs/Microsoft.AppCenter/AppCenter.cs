// Stand-in for the Microsoft.AppCenter package (not served here): only the members the app calls.
// Nothing is sent anywhere: each call writes what it was given to the console (errors to standard error).
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            // The secret is not printed: it names the app's App Center account.
            var names = services == null ? "" : string.Join(", ", services.Select(s => s?.Name));
            AppCenterLog.Write(Console.Out, "AppCenter.Start", "services: " + names);
        }
    }

    internal static class AppCenterLog
    {
        static readonly object _lock = new object();

        public static void Write(System.IO.TextWriter writer, string source, string text)
        {
            lock (_lock)
            {
                writer.WriteLine($"[{DateTime.Now:HH:mm:ss.fff}] [{source}] {text}");
                writer.Flush();
            }
        }
    }
}
