using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SELLATIX.Base;
using ZenlaNor.Enums;
using ZenlaNor.Models.Entities;
using Xamarin.Forms;

namespace ZenlaNor.Helpers
{
    /// <summary>
    /// Shared lookups: the email pattern, picker lists, time-zone names and the colours and icons
    /// for roles, punch states and schedule rows.
    /// </summary>
    public static class CommonData
    {
        /// <summary>
        /// One '@', no spaces, and a dot in the domain part.
        /// </summary>
        public static Regex EmailRegex { get; } = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public static List<string> StartDayOfWeek { get; } = new List<string>
        {
            "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday"
        };

        /// <summary>
        /// "1st of the Month" to "31st of the Month", the form DropDownMenuViewModel matches against.
        /// </summary>
        public static List<string> FirstStartDay { get; } = Enumerable.Range(1, 31).Select(day => $"{Ordinal(day)} of the Month").ToList();

        static readonly string[] _scheduleColors =
        {
            "#FF621A", "#24B353", "#FFA826", "#5CD3B2", "#856404", "#404040", "#FFB26D", "#565658"
        };

        /// <summary>
        /// Display name of a UTC offset given as text, e.g. "-5" gives "(GMT -5) Eastern Time". An
        /// offset with no name is returned unchanged.
        /// </summary>
        public static string GetTimeZoneFromValue(string value)
        {
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var offset)
                && SELLATIXTimeZone.GetUTCOffsets().TryGetValue(offset, out var name))
            {
                return name;
            }

            return value;
        }

        /// <summary>
        /// The reverse of GetTimeZoneFromValue: the offset, as invariant text, of a display name. A
        /// name that is not in the list is returned unchanged.
        /// </summary>
        public static string GetTimeZonefromRegion(string region)
        {
            var match = SELLATIXTimeZone.GetUTCOffsets()
                .Where(item => string.Equals(item.Value, region?.Trim(), System.StringComparison.OrdinalIgnoreCase))
                .Select(item => (double?)item.Key)
                .FirstOrDefault();

            return match.HasValue ? match.Value.ToString(CultureInfo.InvariantCulture) : region;
        }

        public static Color GetRoleColor(SELLATIXRole role)
        {
            return GetRoleColor(role.ToString());
        }

        /// <summary>
        /// Colour of a role's text: owners and administrators in the app's orange, managers in
        /// amber, employees in green, anything else in dark grey.
        /// </summary>
        public static Color GetRoleColor(string role)
        {
            var text = role?.Trim().ToLower() ?? string.Empty;
            if (text.Contains("owner") || text.Contains("admin"))
                return Color.FromHex("#FF621A");
            if (text.Contains("manager"))
                return Color.FromHex("#FFA826");
            if (text.Contains("employee"))
                return Color.FromHex("#24B353");

            return Color.FromHex("#363636");
        }

        /// <summary>
        /// Green for IN, amber for INPRIORDAY, grey for OUT or an unknown status.
        /// </summary>
        public static Color GetPunchColor(string punchStatus)
        {
            switch (ParsePunchStatus(punchStatus))
            {
                case PunchStatusType.IN:
                    return Color.FromHex("#24B353");
                case PunchStatusType.INPRIORDAY:
                    return Color.FromHex("#FFA826");
                default:
                    return Color.FromHex("#363636");
            }
        }

        /// <summary>
        /// Image file shown beside the punch status.
        /// </summary>
        public static string GetPunchIcon(string punchStatus)
        {
            switch (ParsePunchStatus(punchStatus))
            {
                case PunchStatusType.IN:
                    return "Approved.png";
                case PunchStatusType.INPRIORDAY:
                    return "Pending.png";
                default:
                    return "Cancel.png";
            }
        }

        /// <summary>
        /// Hex colour of a schedule row; the index wraps round the palette.
        /// </summary>
        public static string GetColorCodeFromScheduleColor(int colorIndex)
        {
            var index = colorIndex % _scheduleColors.Length;
            if (index < 0)
                index += _scheduleColors.Length;

            return _scheduleColors[index];
        }

        static PunchStatusType? ParsePunchStatus(string punchStatus)
        {
            if (System.Enum.TryParse(punchStatus?.Trim(), true, out PunchStatusType status))
                return status;

            return null;
        }

        static string Ordinal(int day)
        {
            if (day % 100 >= 11 && day % 100 <= 13)
                return day + "th";

            switch (day % 10)
            {
                case 1: return day + "st";
                case 2: return day + "nd";
                case 3: return day + "rd";
                default: return day + "th";
            }
        }
    }
}
