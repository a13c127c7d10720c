/*
 * Turns dates and numbers into display text. ToStringExtensions formats DateTime, DateTimeOffset,
 * float and double with the invariant culture, so output does not follow the device locale, and
 * DateUtil uses it to build duration, weekday and punch-time strings. The weekday and time helpers
 * parse through TryConvert.ToDateTime, which swallows parse errors and returns default(DateTime)
 * instead.
 */
using System;
using System.Text;

namespace ZenlaNor.Helpers
{
    public static class  ToStringExtensions
    {
        public static string ToStringN(this DateTime value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToStringN(this DateTime value, string format)
        {
            return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToStringN(this DateTimeOffset value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToStringN(this DateTimeOffset value, string format)
        {
            return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToStringN(this float  value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToStringN(this float  value, string format)
        {
            return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToStringN(this double value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToStringN(this double value, string format)
        {
            return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public static class DateUtil
    {
        public static string GetTimeDifferenceString(DateTime start, DateTime end)
        {
            #region Get Difference in hours and mintues
            StringBuilder sb = new StringBuilder();
            TimeSpan triptime = end.Subtract(start);
            // Casts truncate toward zero: 09:00 to 17:45 gives TotalHours 8.75, so hours is 8, and
            // 525 total minutes minus 480 leaves mins at 45, giving "8 hrs 45 min".
            int hours = (int)triptime.TotalHours;
            int mins = (int)(triptime.TotalMinutes - (hours * 60));

            sb.AppendFormat("{0} hrs {1} min", hours, mins);
            // A minus sign appears whenever end precedes start, even for a span of -30 minutes
            // where hours is 0 but mins is -30. Any such span returns an empty string.
            if (sb.ToString() != null && sb.ToString().Contains("-") == true)
            {
                return "";
            }
            return sb.ToString();
            #endregion
        }

        #region public static class
        public static string GetDayFromDate(string date)
        {
            try
            {
                // Null or unreadable text comes back from TryConvert as default(DateTime) rather
                // than throwing, so a day abbreviation is still returned instead of null.
                return TryConvert.ToDateTime(date).ToStringN("ddd");
            }
            catch
            { }

            return null;
        }

        public static string GetFullDayFromDate(string date)
        {
            try
            {
                var dt = TryConvert.ToDateTime(date);
                return dt.DayOfWeek.ToString();
            }
            catch
            { }

            return null;
        }

        public static string GetTimeFromDate(string date)
        {
            try
            {
                // Uses a twelve-hour clock with the invariant AM/PM designator, so 14:30 becomes
                // "02:30 PM".
                return TryConvert.ToDateTime(date).ToStringN("hh:mm tt");
            }
            catch
            { }

            return null;
        }

        public static string GetPunchInOutTimeInfo(string punchInDate, string punchOutDate)
        {
            string punchIn, punchOut;
            if (string.IsNullOrWhiteSpace(punchInDate))
            {
                punchIn = "";
            }
            else
            {
                // The text is appended as given after the prefix, so "09:15 AM" becomes "IN:09:15
                // AM".
                punchIn = "IN:" + String.Format("{0:hh:mm tt}", punchInDate);
            }
            if (string.IsNullOrWhiteSpace(punchOutDate))
            {
                punchOut = "";
            }
            else
            {
                punchOut = "Out:" + String.Format("{0:hh:mm tt}", punchOutDate);
            }
            // When punch-in is missing or contains "12:00 AM" and punch-out is also missing, "--"
            // is returned. A "12:00 AM" punch-in with a punch-out still shows both parts.
            // Otherwise the parts join with one space, so a lone punch-out gives " Out:..." with a
            // leading space.
            if (string.IsNullOrWhiteSpace(punchInDate) || punchInDate.Contains("12:00 AM"))
            {
                if (string.IsNullOrWhiteSpace(punchOutDate))
                {
                    return "--";
                }
            }
            return punchIn +  " " + punchOut ;
        }
        #endregion
    }
}
