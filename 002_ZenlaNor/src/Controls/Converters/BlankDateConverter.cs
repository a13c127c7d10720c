using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZenlaNor.Converters
{
    /// <summary>
    /// DateTime (or DateTime?) to text and back (App resource "blankDateConverter"). ConverterParameter "time" shows the time,
    /// anything else the date; an unset date (null, DateTime.MinValue or 1/1/1900) shows blank.
    /// </summary>
    public class BlankDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date) || date == DateTime.MinValue || date.Date == new DateTime(1900, 1, 1))
            {
                return string.Empty;
            }
            return IsTime(parameter) ? date.ToString("hh:mm tt", CultureInfo.InvariantCulture) : date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            var nullable = targetType == typeof(DateTime?);
            if (string.IsNullOrWhiteSpace(text) || !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return nullable ? (object)null : DateTime.MinValue;
            }
            return date;
        }

        internal static bool IsTime(object parameter)
        {
            return string.Equals(parameter as string, "time", StringComparison.OrdinalIgnoreCase);
        }
    }
}
