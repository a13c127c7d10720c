/*
 * Checks the static helpers in SELLATIX.Base by asserting exact outputs for chosen inputs. The
 * helpers are hour-string formatting and parsing, a map from UTC offsets to time zones with
 * local-time conversion, country-to-region lookup, and string clamping and e-mail checks. No test
 * shares state with another, since each helper is called directly.
 */
using System;
using System.Linq;
using SELLATIX.Base;
using Xunit;

namespace ZenlaNor.Tests
{
    public class SellatixBaseTests
    {
        [Fact]
        public void HoursFormatConvertsBetweenDecimalAndHoursMinutes()
        {
            // The format name is matched after trimming and without regard to case, so " Decimal "
            // works like "decimal". A clock input is turned into hours: 7:30 is 7 + 30/60 = 7.50.
            Assert.Equal("7.50", HoursUtility.Format("7:30", " Decimal "));
            Assert.Equal("8.00", HoursUtility.Format("8", "decimal"));
            Assert.Equal("07:30", HoursUtility.Format("7.5", "Hours Minutes"));
            Assert.Equal("-01:15", HoursUtility.Format("-1.25", "hours minutes"));
            // Rounding carries into the hours: 1.999 h is 119.94 minutes, which rounds to 120 and
            // so gives 02:00 rather than 01:60.
            Assert.Equal("02:00", HoursUtility.Format("1.999", "hours minutes"));
            Assert.Equal("00:00", HoursUtility.Format("0", "hours minutes"));
            // Input that already holds a colon is returned untouched in hours-minutes mode, so it
            // stays "7:30" and is not padded to "07:30".
            Assert.Equal("7:30", HoursUtility.Format("7:30", "hours minutes"));
            // Text that cannot be read is returned as it is, and so is any input under an unknown
            // format name.
            Assert.Equal("abc", HoursUtility.Format("abc", "decimal"));
            Assert.Equal("7.5", HoursUtility.Format("7.5", "other"));
        }

        [Fact]
        public void TimeStringToDoubleReadsDecimalsAndClockTimes()
        {
            // Decimals are rounded to two places: 7.456 gives 7.46.
            Assert.Equal(7.46m, HoursUtility.ConvertTimeStringToDouble("7.456"));
            Assert.Equal(7.5m, HoursUtility.ConvertTimeStringToDouble("7:30:15"));
            // Minutes above 59 are not rejected: 1:90 is read as 1 + 90/60 = 2.5.
            Assert.Equal(2.5m, HoursUtility.ConvertTimeStringToDouble("1:90"));
            Assert.Null(HoursUtility.ConvertTimeStringToDouble("x:y"));
            Assert.Null(HoursUtility.ConvertTimeStringToDouble("none"));
        }

        [Fact]
        public void TimeZoneMapGivesUsZonesAndConvertsAfterTheCutover()
        {
            var eastern = SELLATIXTimeZone.GetTimeZoneInfo(-5, true);
            Assert.Equal(TimeSpan.FromHours(-5), eastern.BaseUtcOffset);
            Assert.True(eastern.SupportsDaylightSavingTime);
            Assert.Equal("America/Phoenix", SELLATIXTimeZone.GetTimeZoneInfo(-7, false).Id);
            // An offset the map does not hold falls back to a zone with zero offset instead of
            // failing.
            Assert.Equal(TimeSpan.Zero, SELLATIXTimeZone.GetTimeZoneInfo(-100, true).BaseUtcOffset);
            Assert.Equal(TimeSpan.FromHours(2.5), SELLATIXTimeZone.GetTimeZoneInfo(2.5, true).BaseUtcOffset);

            var july = new DateTime(2022, 7, 1, 16, 0, 0, DateTimeKind.Utc);
            // 16:00 UTC in July is 12:00 in the eastern zone, because daylight time gives an
            // offset of -4 then.
            Assert.Equal(new DateTime(2022, 7, 1, 12, 0, 0), SELLATIXTimeZone.UtcToLocalDateTime(july, eastern));
            Assert.Equal(new DateTime(2022, 7, 1, 12, 0, 0), SELLATIXTimeZone.UtcToLocalDateTimeAWSCutover(july, eastern));
            var before = new DateTime(2021, 1, 1, 16, 0, 0, DateTimeKind.Utc);
            // For a moment before the cutover, UtcToLocalDateTimeAWSCutover returns its input
            // unchanged.
            Assert.Equal(before, SELLATIXTimeZone.UtcToLocalDateTimeAWSCutover(before, eastern));
            Assert.Equal(july, SELLATIXTimeZone.UtcToLocalDateTime(july, null));
            Assert.Equal("(GMT -5) Eastern Time", SELLATIXTimeZone.GetUTCOffsets()[-5]);
        }

        [Fact]
        public void CountryRegionDataLooksUpRegionsByShortCode()
        {
            var data = new CountryRegionData();
            Assert.Contains(data.getRegions("US"), r => r.shortCode == "CA" && r.name == "California");
            Assert.Contains(data.getRegions("CA"), r => r.shortCode == "ON");
            // The country code must match exactly, so lower-case "us" finds nothing and the lookup
            // throws.
            Assert.Throws<InvalidOperationException>(() => data.getRegions("us"));
        }

        [Fact]
        public void StringExtensionsClampAndCheckEmails()
        {
            Assert.Equal("ab", "abc".Left(2));
            Assert.Equal("abc", "abc".Left(9));
            Assert.Equal("bc", "abc".Right(2));
            Assert.Equal("abc", "abc".Right(9));
            Assert.True("ann@corp.example".IsValidEmailFormat());
            Assert.False("Ann <ann@corp.example>".IsValidEmailFormat());
            Assert.False("not an email".IsValidEmailFormat());
        }
    }
}
