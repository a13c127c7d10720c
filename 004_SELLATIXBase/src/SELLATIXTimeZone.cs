using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace SELLATIX.Base
{
    /// <summary>
    /// Maps stored offsets and a daylight-saving flag to TimeZoneInfo, using Windows or IANA ids
    /// depending on the OS.
    /// </summary>
    public class SELLATIXTimeZone
    {
        /// <summary>
        /// Convenience dictionary for mapping GMT Offset to actual TimeZoneInfo
        /// Entered as a KeyValuePair<LocalGMTOffset, AutoAdjustDaylightSavings, TimeZoneInfo>
        /// </summary>
        public static Dictionary<Tuple<double, bool>, TimeZoneInfo> Map = BuildTimezoneMap();

        /// <summary>
        /// Returns the correct TimeZone
        /// </summary>
        /// <param name="localGMTOffset">GMT Offset</param>
        /// <param name="autoAdjustDaylightSaving">Whether or not to return the daylight savings version of the TimeZoneInfo object</param>
        /// <returns></returns>
        public static TimeZoneInfo GetTimeZoneInfo(double localGMTOffset, bool autoAdjustDaylightSaving)
        {
            // Any offset pair not built into Map, such as a value not listed by the system zones,
            // gets a fixed-offset custom zone.
            var key = new Tuple<double, bool>(localGMTOffset, autoAdjustDaylightSaving);
            TimeZoneInfo mapped;
            if (Map.TryGetValue(key, out mapped))
            {
                return mapped;
            }
            var label = "(GMT " + localGMTOffset.ToString("+0.##;-0.##", CultureInfo.InvariantCulture) + ")";
            return TimeZoneInfo.CreateCustomTimeZone(label, TimeSpan.FromHours(localGMTOffset), label, label);
        }

        /// <summary>
        /// Search for and retrieve Timezone info using the timezone name.
        /// </summary>
        /// <param name="name">the timezone name to search for.</param>
        /// <returns>TimeZoneInfo if a matching timezone is found, null otherwise.</returns>
        public static TimeZoneInfo GetTimeZoneInfo(string name)
        {
            // Case-insensitive substring match on the display name, so the first zone containing
            // the text wins; a null name throws.
            return TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(cTimeZone => cTimeZone.DisplayName.ToLower().Contains(name.ToLower()));
        }

        private static Dictionary<Tuple<double, bool>, TimeZoneInfo> BuildTimezoneMap()
        {
            var output = new Dictionary<Tuple<double, bool>, TimeZoneInfo>();

            // Get the distinct by-hour GMT offsets
            var by_hour_bit = TimeZoneInfo.GetSystemTimeZones().Select(t => t.BaseUtcOffset.TotalHours).Distinct();

            // Key -100 maps to the zone for offset 0.
            output.Add(new Tuple<double, bool>(-100, true), DetermineTimeZoneInfo(0, true));
            output.Add(new Tuple<double, bool>(-100, false), DetermineTimeZoneInfo(0, false));

            // Handle Half-hour custom
            output.Add(new Tuple<double, bool>(-2.5, true), DetermineTimeZoneInfo(-2.5, true));
            // -2.5 is added by hand because no system zone need have that base offset; the loop
            // must then never produce -2.5 as well, or Add throws on the duplicate key.
            output.Add(new Tuple<double, bool>(-2.5, false), DetermineTimeZoneInfo(-2.5, false));

            // Build out the by-hour collection
            foreach (var localGMTOffset in by_hour_bit)
            {
                // Offsets come from the host's zone list, so the map's keys depend on the machine
                // it runs on.
                output.Add(new Tuple<double, bool>(localGMTOffset, true), DetermineTimeZoneInfo(localGMTOffset, true));
                output.Add(new Tuple<double, bool>(localGMTOffset, false), DetermineTimeZoneInfo(localGMTOffset, false));
            }

            return output;
        }

        private static TimeZoneInfo DetermineTimeZoneInfo(double localGMTOffset, bool autoAdjustDaylightSaving)
        {
            TimeZoneInfo result = null;
            // Windows and Linux/macOS name zones differently, so each known US zone has both ids.
            bool isWin = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

            // Use specific dates
            if (autoAdjustDaylightSaving)
            {
                switch (localGMTOffset)
                {
                    case -5:                                    
                        result = TimeZoneInfo.FindSystemTimeZoneById(isWin ? "Eastern Standard Time" : "America/New_York");
                        break;

                    case -6:
                        result = TimeZoneInfo.FindSystemTimeZoneById(isWin ? "Central Standard Time" : "America/Chicago");
                        break;

                    case -7:
                        result = TimeZoneInfo.FindSystemTimeZoneById(isWin ? "Mountain Standard Time" : "America/Denver");
                        break;

                    case -8:
                        result = TimeZoneInfo.FindSystemTimeZoneById(isWin ? "Pacific Standard Time" : "America/Los_Angeles");
                        break;

                    case -9:
                        result = TimeZoneInfo.FindSystemTimeZoneById(isWin ? "Alaskan Standard Time" : "America/Anchorage");
                        break;

                    case -10:
                        result = TimeZoneInfo.FindSystemTimeZoneById(isWin ? "Hawaiian Standard Time" : "Pacific/Honolulu");
                        break;
                }
            }
            else
            {
                switch (localGMTOffset)
                {
                    // Fixed offsets that do not shift: Arizona for -7 and Hawaii for -10.
                    case -7:
                        result = TimeZoneInfo.FindSystemTimeZoneById(isWin ? "US Mountain Standard Time" : "America/Phoenix");
                        break;

                    case -10:
                        result = TimeZoneInfo.FindSystemTimeZoneById(isWin ? "Hawaiian Standard Time" : "Pacific/Honolulu");
                        break;
                }
            }

            if (result == null)
            {
                // Get all the TimeZones that match the offset in question
                var tsOffset = TimeSpan.FromHours(localGMTOffset);
                // Matches base offset only, so the first match is whichever zone the system lists
                // first.
                var matchingByOffset = TimeZoneInfo.GetSystemTimeZones().Where(t => t.BaseUtcOffset == tsOffset);

                var customs = GMTMinusTwoPointFive(autoAdjustDaylightSaving);
                // The custom -2.5 zones are added for every offset, but the offset filter and the
                // FirstOrDefault fallback can still pick them.
                var candidates = matchingByOffset.Concat(customs ?? Enumerable.Empty<TimeZoneInfo>());

                if (autoAdjustDaylightSaving)
                {
                    // Prefers a zone whose daylight-saving rules have not yet ended, then any
                    // candidate, then the local zone.
                    result = candidates.FirstOrDefault(t => t.BaseUtcOffset == tsOffset && t.SupportsDaylightSavingTime && t.GetAdjustmentRules().Any(r => r.DateEnd > DateTime.UtcNow)) // This seems to work at least from web admins        
                                                            ?? candidates.FirstOrDefault()
                                                            ?? TimeZoneInfo.FindSystemTimeZoneById(TimeZoneInfo.Local.StandardName);
                }
                else
                {
                    // Prefers a zone with no daylight saving, then any candidate. The candidates
                    // are never empty because the custom zone is always there.
                    result = candidates.FirstOrDefault(t => t.BaseUtcOffset == tsOffset && t.SupportsDaylightSavingTime == false)
                                                            ?? candidates.FirstOrDefault()
                                                            ?? TimeZoneInfo.FindSystemTimeZoneById(TimeZoneInfo.Local.StandardName);

                }
            }

            return result;
        }

        /// <summary>
        /// Convert a UTC datetime to that of the given local timezone.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="tzi"></param>
        /// <returns> </returns>
        public static DateTime UtcToLocalDateTimeAWSCutover(DateTime dateTime, TimeZoneInfo tzi)
        {
            // A null zone returns the input unchanged, still in UTC.
            if(tzi == null)
            {
                return dateTime;
            }

            // AWS cutover
            if (dateTime > new DateTime(2021, 10, 14, 2, 30, 0))
            {
                // ConvertTimeFromUtc throws if dateTime's Kind is Local.
                dateTime = TimeZoneInfo.ConvertTimeFromUtc(dateTime, tzi);
            }
            return dateTime;
        }

        /// <summary>
        /// Convert a UTC datetime to that of the given local timezone.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="tzi"></param>
        /// <returns> </returns>
        public static DateTime UtcToLocalDateTime(DateTime dateTime, TimeZoneInfo tzi)
        {
            if(tzi == null)
            {
                return dateTime;
            }

            dateTime = TimeZoneInfo.ConvertTimeFromUtc(dateTime, tzi);
            return dateTime;
        }

        /// <summary>
        /// Public static dictionary with a list of offsets and an associated name.
        /// </summary>
        /// <returns>Dictionary</returns>
        public static Dictionary<double, string> GetUTCOffsets()
        {
            // Half and quarter offsets such as 5.75 are keyed as exact doubles, so callers must
            // pass the same literals.
            Dictionary<double, string> utcOffsets = new Dictionary<double, string>
                {
                    { -12, "(GMT -12)" },
                    { -11, "(GMT -11)" },
                    { -10, "(GMT -10) Hawaii" },
                    { -9, "(GMT -9) Alaska" },
                    { -8, "(GMT -8) Pacific Time" },
                    { -7, "(GMT -7) Mountain Time" },
                    { -6, "(GMT -6) Central Time" },
                    { -5, "(GMT -5) Eastern Time" },
                    { -4, "(GMT -4)" },
                    { -3.5, "(GMT -3.5)" },
                    { -3, "(GMT -3)" },
                    { -2.5, "(GMT -2.5)" },
                    { -2, "(GMT -2)" },
                    { -1, "(GMT -1)" },
                    { 0, "(GMT)" },
                    { 1, "(GMT +1)" },
                    { 2, "(GMT +2)" },
                    { 2.5, "(GMT +2.5)" },
                    { 3, "(GMT +3)" },
                    { 4, "(GMT +4)" },
                    { 4.5, "(GMT +4.5)" },
                    { 5, "(GMT +5)" },
                    { 5.5, "(GMT +5.5)" },
                    { 5.75, "(GMT +5.75)" },
                    { 6, "(GMT +6)" },
                    { 6.5, "(GMT +6.5)" },
                    { 7, "(GMT +7)" },
                    { 8, "(GMT +8)" },
                    { 8.5, "(GMT +8.5)" },
                    { 9, "(GMT +9)" },
                    { 9.5, "(GMT +9.5)" },
                    { 10, "(GMT +10)" },
                    { 10.5, "(GMT +10.5)" },
                    { 11, "(GMT +11)" },
                    { 12, "(GMT +12)" },
                    { 13, "(GMT +13)" },
                    { 14, "(GMT +14)" }
                };
            return utcOffsets;
        }

        /// <summary>
        /// Returns a one-item list; this zone exists only so -2.5 has a TimeZoneInfo.
        /// </summary>
        private static IEnumerable<TimeZoneInfo> GMTMinusTwoPointFive(bool autoAdjustDaylightSavings)
        {
            var result = new List<TimeZoneInfo>();
            TimeZoneInfo zone;

            if (autoAdjustDaylightSavings)
            {
                // Realistically, most of these rules are unused, but the rules must be defined in finite chunks corresponding to years
                // So we specify the span of years in which those rules apply
                TimeSpan tsDelta = new TimeSpan(1, 0, 0);
                // US-style rule from 2007: second Sunday of March to first Sunday of November at
                // 02:00, one hour forward.
                var rules = new TimeZoneInfo.AdjustmentRule[]
                {
                    TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(
                        new DateTime(2007, 1, 1),
                        DateTime.MaxValue.Date,
                        tsDelta,
                        TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 2, System.DayOfWeek.Sunday),
                        TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 11, 1, System.DayOfWeek.Sunday))
                };

                zone = TimeZoneInfo.CreateCustomTimeZone("(GMT -2.5)", new TimeSpan(2, 30, 0).Negate(), "(GMT -2.5)", "(GMT -2.5)", "(GMT -2.5)", rules);
            }
            else
            {
                zone = TimeZoneInfo.CreateCustomTimeZone("(GMT -2.5)", new TimeSpan(2, 30, 0).Negate(), "(GMT -2.5)", "(GMT -2.5)");
            }

            result.Add(zone);

            return result;
        }
    }
}
