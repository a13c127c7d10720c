// Stand-in for the Microsoft.AppCenter.Analytics package (not served here): only the members the app calls.
// Events are written to the console, with their properties.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var text = name;
            if (properties != null && properties.Count > 0)
                text += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            AppCenterLog.Write(Console.Out, "Analytics.TrackEvent", text);
        }
    }
}
