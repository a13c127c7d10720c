/*
 * Maps an entry's validation state to a text colour. Each colour is looked up in the app resources
 * through BoolColorConverter.AppColor, which falls back to a fixed colour when the key is missing
 * or Application.Current is null.
 */
using Plugin.Controls.ExtendedEntry.Enumerations;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZenlaNor.Converters
{
    /// <summary>
    /// Entry state to colour (App resource "colorConverter"): Error is red, Valid green, Warning orange, anything else (or null) the normal text colour.
    /// </summary>
    public class ExtendedEntryStateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ExtendedEntryState state))
            {
                return BoolColorConverter.AppColor("TextBody", Color.Default);
            }
            switch (state)
            {
                case ExtendedEntryState.Error:
                    return BoolColorConverter.AppColor("Red", Color.Red);
                case ExtendedEntryState.Valid:
                    return BoolColorConverter.AppColor("Green", Color.Green);
                case ExtendedEntryState.Warning:
                    // Warning uses the OriginalPrimary resource, and orange only when that key is
                    // absent.
                    return BoolColorConverter.AppColor("OriginalPrimary", Color.Orange);
                default:
                    return BoolColorConverter.AppColor("TextBody", Color.Default);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a two-way binding that writes back throws.
            throw new NotSupportedException();
        }
    }
}
