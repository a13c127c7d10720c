using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZenlaNor.Converters
{
    /// <summary>
    /// Validity to colour (App resource "boolColorConverter"): a valid field keeps the normal text colour, an invalid one turns red.
    /// </summary>
    public class BoolColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isValid = !(value is bool b) || b;
            return isValid ? AppColor("TextBody", Color.Default) : AppColor("Red", Color.Red);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        internal static Color AppColor(string key, Color fallback)
        {
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var color) && color is Color c)
            {
                return c;
            }
            return fallback;
        }
    }
}
