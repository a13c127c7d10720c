using Plugin.Controls.ExtendedEntry.Enumerations;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZenlaNor.Converters
{
    /// <summary>
    /// Converter for applying state to controls.
    /// </summary>
    public class ExtendedEntryStateBooleanConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a boolean into a Extended entry state.
        /// </summary>
        /// <param name="value">a Boolean; null or another type yields ExtendedEntryState.Unknown</param>
        /// <param name="targetType">The type to which binding is going (should be ExtendedEntryState)</param>
        /// <param name="parameter">Not used, null is supported</param>
        /// <param name="culture">Not used, null is supported</param>
        /// <returns>Neutral for true, Error for false, Unknown otherwise</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            /***** Argument Checking *****/
            // If it's null we don't know what to do with it so return an unknown state
            if (value == null)
            {
                return ExtendedEntryState.Unknown;
            }

            // A non-bool value makes the unboxing cast throw, which is caught and reported as
            // Unknown rather than failing the binding.
            try
            {
                // True means the entry is valid and shows Neutral; false marks it as Error, never
                // Success.
                return (bool)value ? ExtendedEntryState.Neutral : ExtendedEntryState.Error;
            }
            catch (Exception)
            {
                return ExtendedEntryState.Unknown;
            }
        }

        /// <summary>
        /// Converts an ExtendedEntryState back to a boolean.
        /// </summary>
        /// <param name="value">the ExtendedEntryState to convert</param>
        /// <param name="targetType">The type to which binding is going (should be bool)</param>
        /// <param name="parameter">Not used, null is supported</param>
        /// <param name="culture">Not used, null is supported</param>
        /// <returns>valid value of a Boolean, false if is not the desired type or value is null</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            /***** Argument Checking *****/
            // If it's null we don't know what to do with it so return false
            if (value == null)
            {
                // Null maps to false, so an unset state reads as invalid.
                return false;
            }
            try
            {
                // Only Neutral maps back to true; Error, Unknown and any other state give false,
                // so Convert and ConvertBack do not round-trip Unknown.
                return (ExtendedEntryState)value == ExtendedEntryState.Neutral ? true : false;
            }
            catch (Exception)
            {
                // A value that is not an ExtendedEntryState fails the cast and is treated as
                // invalid.
                return false;
            }
        }

        #endregion
    }
}
