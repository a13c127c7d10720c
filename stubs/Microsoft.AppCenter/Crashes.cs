// Stand-in for the Microsoft.AppCenter.Crashes package (not served here): only the members the app calls.
// Nearly every catch in the app reports here, so the whole exception (type, message, stack) goes to standard error.
using System;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            AppCenterLog.Write(Console.Error, "Crashes.TrackError", exception?.ToString() ?? "(null exception)");
        }
    }
}
