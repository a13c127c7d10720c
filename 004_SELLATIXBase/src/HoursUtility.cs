namespace SELLATIX.Base
{
    using System;

    /// <summary>
    /// Utility class for converting a timecard count value to another format (ex., decimal version of time string, time string with specif hour and minute format).
    /// </summary>
    public class HoursUtility
    {
        /// <summary>
        /// Format the value based on the hours format.
        /// </summary>
        /// <param name="value">
        /// The value to format.
        /// </param>
        /// <param name="hoursFormat">
        /// The hours format to use.
        /// </param>
        /// <returns>
        /// The formatted value.
        /// </returns>
        public static string Format(string value, string hoursFormat)
        {
            // A null hoursFormat throws on Trim before ?? runs. Matching ignores case and edge
            // spaces, and any other format returns value unchanged.
            switch (hoursFormat.Trim().ToLower() ?? "")
            {
                case "decimal":
                    return FormatAsDecimalHours(value);

                case "hours minutes":
                    return FormatAsHoursMinutes(value);

                default:
                    return value;
            }
        }

        /// <summary>
        /// Convert the string value to a double.
        /// </summary>
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// <returns>
        /// Nullable decimal if value is not null and value can be converted from a string; otherwise, null.
        /// </returns>
        public static decimal? ConvertTimeStringToDouble(string value)
        {
            // Plain decimals win first: "7.456" gives 7.46. TryParse uses the current culture.
            if (decimal.TryParse(value, out decimal decimalValue))
            {
                return Math.Round(decimalValue, 2);
            }

            // A null value with no decimal parse throws here. Only the first two parts are used,
            // so "7:30:15" gives 7.5.
            if (value.IndexOf(":") > -1)
            {
                var split = value.Split(new char[] { ':' });

                if (int.TryParse(split[0], out int hours) && int.TryParse(split[1], out int minutes))
                {
                    // Minutes are not limited to 0-59, so "1:90" gives 2.5. A negative hour such
                    // as "-1:30" gives -1.5.
                    return Math.Round((decimal)(hours + (split[0].TrimStart().StartsWith("-") ? -1 : 1) * ((double)minutes / 60)), 2);
                }
            }

            return null;
        }

        /// <summary>
        /// Format the value to a decimal hours string.
        /// </summary>
        /// <param name="value">
        /// The value to format.
        /// </param>
        /// <returns>
        /// The formatted value.
        /// </returns>
        private static string FormatAsDecimalHours(string value)
        {
            var doubleValue = ConvertTimeStringToDouble(value);

            if (doubleValue.HasValue)
            {
                // Already rounded to 2 places; "F2" pads so 8 becomes "8.00".
                return Math.Round(doubleValue.Value, 2).ToString("F2");
            }

            return value;
        }

        /// <summary>
        /// Format the value to a hours:minutes string.
        /// </summary>
        /// <param name="value">
        /// The value to format.
        /// </param>
        /// <returns>
        /// The formatted value.
        /// </returns>
        private static string FormatAsHoursMinutes(string value)
        {
            // Text that already has a colon is passed through unchanged.
            if (value.IndexOf(':') > -1)
            {
                return value;
            }

            if (decimal.TryParse(value, out decimal decimalValue))
            {
                if (decimalValue == decimal.Zero)
                {
                    return "00:00";
                }

                // The sign is handled apart from the magnitude: work on the absolute value and
                // prefix "-" at the end.
                var absValue = Math.Abs(decimalValue);
                int hours = (int)Math.Round(Math.Floor(absValue));
                int minutes;

                if (hours > 0)
                {
                    // absValue % hours is the fractional part only while hours is 1; for 7.5, 7.5
                    // % 7 = 0.5, giving 30 minutes.
                    minutes = (int)Math.Round((absValue % hours) * 60);
                }
                else
                {
                    minutes = (int)Math.Round((absValue) * 60);
                }

                // Rounding can reach 60, for example 1.999 gives 1 h 60 m, so carry it into an
                // hour: 02:00.
                if (minutes >= 60)
                {
                    hours += 1;
                    minutes -= 60;
                }

                var formattedValue = "";

                if (decimalValue < decimal.Zero)
                {
                    formattedValue = "-";
                }

                return formattedValue + hours.ToString("D2") + ":" + minutes.ToString("D2");
            }
            
            return value;
        }
    }
}
