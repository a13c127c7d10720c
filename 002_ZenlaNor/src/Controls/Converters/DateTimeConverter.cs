/*
 * Formats a DateTime as invariant month/day/year and 12-hour text for display and parses edited
 * text back, choosing date-only, time-only or both from the ConverterParameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZenlaNor.Converters
{
    /// <summary>
    /// DateTime to text and back (App resource "datetimeConverter"); ConverterParameter "date" shows the date only, "time" the time only.
    /// </summary>
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
            {
                // Values that are not dates pass through as their own text, and null becomes an
                // empty string.
                return value?.ToString() ?? string.Empty;
            }
            var format = string.Equals(parameter as string, "date", StringComparison.OrdinalIgnoreCase) ? "MM/dd/yyyy"
                : BlankDateConverter.IsTime(parameter) ? "hh:mm tt" : "MM/dd/yyyy hh:mm tt";
            return date.ToString(format, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return date;
            }
            // Text that does not parse gives null for a nullable target and DateTime.MinValue
            // otherwise, the same unset values BlankDateConverter produces.
            return targetType == typeof(DateTime?) ? (object)null : DateTime.MinValue;
        }
    }
}
