// Stand-in for the Syncfusion.Licensing package (not served here): only the members the app calls.
// The licence check stays in force: every key is refused, none is made or looked for, and nothing
// lets a caller pass. The controls then run as the real ones do without a licence.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
            // The key itself is not printed.
            var reason = string.IsNullOrWhiteSpace(licenseKey) ? "no key was given" : "the key was refused";
            Console.Error.WriteLine($"[{DateTime.Now:HH:mm:ss.fff}] [SyncfusionLicenseProvider] {reason}; the controls run unlicensed.");
        }
    }
}
