using ZenlaNor.Models.Entities;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        // Stores when the last time you granted access to editing a child entry's email
        public static Dictionary<string, DateTime> VerifiedEmailEditPermission { get; set; } = new Dictionary<string, DateTime>();

        // Mapping of user id to access codes needed to edit that user's profile 
        public static Dictionary<string, UserAccessCodeInfo> UserProfileEditPermission { get; set; } = new Dictionary<string, UserAccessCodeInfo>();

        // Set this to true whenever you want to refresh the dashboard in the OnAppearing event in the TimeClockPage
        public static bool ShouldRefreshDashboardItems { get; set; } = false;

        /// <summary>
        /// Taken in UTC once, when App's static members are first initialized. Compare it with
        /// DateTime.UtcNow, because DebugLogger stamps local time and the two differ by the
        /// device's offset.
        /// </summary>
        private static DateTime _sessionDateTime { get; set; } = DateTime.UtcNow;

        // Contains unique ids for all of the entry fields that need
        // to have their focus remembered in the ManualTimeEntryPage
        public static HashSet<Guid> HoldFocusEntries { get; } = new HashSet<Guid>();
    }
}
