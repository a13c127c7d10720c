/*
 * Converts strings and objects to numbers, dates and offsets without throwing. Most methods start
 * from the caller's default, try one parse or Convert call, and keep that default when the input
 * is null or the call throws. Floating-point and decimal parsing of strings first turns each comma
 * into a dot and then uses the invariant culture, so "1,5" and "1.5" both read as 1.5. The double,
 * single and decimal object overloads send strings through the string overloads.
 */
using System;
using System.Globalization;

namespace ZenlaNor.Helpers
{
    public static class TryConvert
    {
        /// <summary>
        /// Unlike the other members this one reports success. On null it sets 0 and returns false,
        /// and on a failed parse float.TryParse leaves output at 0.
        /// </summary>
        public static bool TryParseFloat(string input, out float output)
        {
            if (input == null)
            {
                output = 0F;
                return false;
            }
            input = input.Replace(',', '.');
            // NumberStyles.Any also accepts exponents, parentheses for negatives and surrounding
            // whitespace under invariant rules.
            return float.TryParse(input, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out output);
        }

        public static double ToDouble(string input, Double defaultValue = 0)
        {
            double result = defaultValue;
            if (input != null)
            {
                // Commas count as decimal separators, not group separators: "2,75" gives 2.75,
                // while "1,234.5" becomes "1.234.5", fails to parse and leaves the default.
                input = input.Replace(',', '.');
                try
                {
                    // Text that Convert cannot read throws FormatException, and the empty catch
                    // keeps defaultValue.
                    result = System.Convert.ToDouble(input, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            return result;
        }

        public static double ToDouble(object input, Double defaultValue = 0)
        {
            var res = (input as string);
            double result = defaultValue;

            if (res != null)
            {
                result = ToDouble(res, defaultValue);
            }
            else if (input != null)
            {
                try
                {
                    result = System.Convert.ToDouble(input, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            return result;
        }

        public static float ToSingle(string input, Single defaultValue = 0)
        {
            float result = defaultValue;
            if (input != null)
            {
                input = input.Replace(',', '.');
                try
                {
                    result = System.Convert.ToSingle(input, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            return result;
        }

        public static float ToSingle(object input, Single defaultValue = 0)
        {
            var res = (input as string);
            float result = defaultValue;

            if (res != null)
            {
                result = ToSingle(res, defaultValue);
            }
            else if (input != null)
            {
                try
                {
                    result = System.Convert.ToSingle(input, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            return result;
        }

        public static decimal ToDecimal(string input, decimal defaultValue = 0)
        {
            decimal result = defaultValue;
            if (input != null)
            {
                // After the comma swap, decimal keeps exact base-10 digits, so "0,1" becomes
                // exactly 0.1m.
                input = input.Replace(',', '.');
                try
                {
                    result = System.Convert.ToDecimal(input, CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Strings go through ToDecimal, and other values go through Convert.ToDecimal with the
        /// invariant culture. Failures return defaultValue.
        /// </summary>
        public static decimal ToSingle(object input, decimal defaultValue = 0)
        {
            var res = (input as string);
            decimal result = defaultValue;

            if (res != null)
            {
                result = ToDecimal(res, defaultValue);
            }
            else if (input != null)
            {
                try
                {
                    result = System.Convert.ToDecimal(input, CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            return result;
        }

        public static Int32 ToInt32(string input, Int32 defaultValue = 0)
        {
            int result = defaultValue;
            if (input != null)
            {
                try
                {
                    // There is no comma handling or culture argument here, so the current
                    // culture's rules apply. Text with a fraction such as "2.5", or a number
                    // outside the Int32 range, throws and yields defaultValue.
                    result = System.Convert.ToInt32(input);
                }
                catch
                {
                }
            }

            return result;
        }

        public static Int32 ToInt32(object input, Int32 defaultValue = 0)
        {
            int result = defaultValue;
            if (input != null)
            {
                try
                {
                    // Numeric objects are rounded to the nearest even integer, so 2.5 gives 2 and
                    // 3.5 gives 4. Values out of range fall back to defaultValue.
                    result = System.Convert.ToInt32(input);
                }
                catch
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Declared as an extension, so it can be called as text.ToInt64(). Null and unparseable
        /// text give defaultValue.
        /// </summary>
        public static Int64 ToInt64(this string input, Int64 defaultValue = 0)
        {
            long result = defaultValue;
            if (input != null)
            {
                try
                {
                    result = System.Convert.ToInt64(input);
                }
                catch
                {
                }
            }

            return result;
        }

        public static Int64 ToInt64(object input, Int64 defaultValue = 0)
        {
            long result = defaultValue;

            if (input != null)
            {
                try
                {
                    // Rounding matches ToInt32 for fractional numbers, so 7.5 becomes 8.
                    result = System.Convert.ToInt64(input);
                }
                catch
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Parses with invariant rules, which read slash-separated dates month first. Null or
        /// unreadable text gives defaultValue.
        /// </summary>
        public static DateTime ToDateTime(this string input, DateTime defaultValue = default(DateTime))
        {
            DateTime result = defaultValue;
            if (input != null)
            {
                try
                {
                    result = System.Convert.ToDateTime(input, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            return result;
        }

        public static DateTime ToDateTime(string input, IFormatProvider formatProvider, DateTime defaultValue = default(DateTime))
        {
            DateTime result = defaultValue;
            if (input != null)
            {
                try
                {
                    result = System.Convert.ToDateTime(input, formatProvider);
                }
                catch
                {
                }
            }

            return result;
        }


        public static DateTime ToDateTime(object input, DateTime defaultValue = default(DateTime))
        {
            DateTime result = defaultValue;
            if (input != null)
            {
                try
                {
                    // Strings parse as in the string overload and DateTime values pass through
                    // unchanged. Other types, such as numbers, throw InvalidCastException and fall
                    // back to defaultValue.
                    result = System.Convert.ToDateTime(input, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            return result;
        }

        public static DateTime ToDateTime(object input, IFormatProvider formatProvider, DateTime defaultValue = default(DateTime))
        {
            DateTime result = defaultValue;
            if (input != null)
            {
                try
                {
                    result = System.Convert.ToDateTime(input, formatProvider);
                }
                catch
                {
                }
            }

            return result;
        }


        public static DateTimeOffset ToDateTimeOffset(string input, DateTimeOffset defaultValue = default(DateTimeOffset))
        {
            DateTimeOffset result = defaultValue;
            if (input != null)
            {
                try
                {
                    // The offset comes from the text when it has one; otherwise
                    // DateTimeOffset.Parse applies the local time zone's offset.
                    result = DateTimeOffset.Parse(input, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }

            return result;
        }

        public static DateTimeOffset ToDateTimeOffset(string input, IFormatProvider formatProvider, DateTimeOffset defaultValue = default(DateTimeOffset))
        {
            DateTimeOffset result = defaultValue;
            if (input != null)
            {
                try
                {
                    result = DateTimeOffset.Parse(input, formatProvider);
                }
                catch
                {
                }
            }

            return result;
        }

        public static DateTimeOffset ToDateTimeOffset(string input, IFormatProvider formatProvider, DateTimeStyles styles, DateTimeOffset defaultValue = default(DateTimeOffset))
        {
            DateTimeOffset result = defaultValue;
            if (input != null)
            {
                try
                {
                    // styles, such as AssumeUniversal, control how text without an offset is
                    // interpreted.
                    result = DateTimeOffset.Parse(input, formatProvider, styles);
                }
                catch
                {
                }
            }

            return result;
        }


        public static DateTimeOffset ToDateTimeOffset(object input, DateTimeOffset defaultValue = default(DateTimeOffset))
        {
            // Non-null objects are first turned into invariant text and then parsed, so a DateTime
            // or DateTimeOffset input loses its fractional seconds on the way.
            return (input == null) ? defaultValue : ToDateTimeOffset(System.Convert.ToString(input, System.Globalization.CultureInfo.InvariantCulture), defaultValue);
        }

        public static DateTimeOffset ToDateTimeOffset(object input, IFormatProvider formatProvider, DateTimeOffset defaultValue = default(DateTimeOffset))
        {
            // The same provider formats the object to text and parses it back, which keeps both
            // steps on matching rules.
            return (input == null) ? defaultValue : ToDateTimeOffset(System.Convert.ToString(input, formatProvider), formatProvider, defaultValue);
        }

        public static DateTimeOffset ToDateTimeOffset(object input, IFormatProvider formatProvider, DateTimeStyles styles, DateTimeOffset defaultValue = default(DateTimeOffset))
        {
            return (input == null) ? defaultValue : ToDateTimeOffset(System.Convert.ToString(input, formatProvider), formatProvider, styles, defaultValue);
        }
    }
}
