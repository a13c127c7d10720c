/*
 * Models a timecard entry with its employee choices and punch records, and turns each punch record
 * into display text. A record is a timed punch with in and out times, a check-in with one time, or
 * an hours-only entry, as PunchRecordType says. The computed properties parse the stored strings
 * with TryConvert on every read. They give empty text or zero hours when a value is missing or
 * unparseable.
 */
using Newtonsoft.Json;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// Every value here, including hours, IDs and the manual-entry flag, is a string that callers
    /// must convert; EmployeeList and PunchLogList stay null unless assigned.
    /// </summary>
    public class TimeCardEntry
    {
        public string AccountID { get; set; }
        public string TimeCardEntryID { get; set; }
        public string EmployeeID { get; set; }
        public string EmployeeNumber { get; set; }
        public string EmployeeName { get; set; }
        public string TimeCardEntryDate { get; set; }
        public string TimeCardEntryDay { get; set; }
        public string TotalHours { get; set; }
        public string RegularHours { get; set; }
        public string OverTime1Hours { get; set; }
        public string OverTime2Hours { get; set; }
        public string OverTime3Hours { get; set; }
        public string VacationHours { get; set; }
        public string HolidayHours { get; set; }
        public string TipAmount { get; set; }
        public string BonusAmount { get; set; }
        public string CommissionAmount { get; set; }
        public string SickHours { get; set; }
        public string Personalhours { get; set; }
        public string Note { get; set; }
        public string AllowManualTimeEntry { get; set; }
        public string TimeCardPermission { get; set; }
        public List<ListItem> EmployeeList { get; set; }
        public List<PunchLogList> PunchLogList { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Despite the plural name, each instance is one punch record.
    /// </summary>
    public class PunchLogList
    {
        public string AccountID { get; set; }
        public string PunchLogID { get; set; }
        public string TimeCardEntryID { get; set; }
        public string EmployeeID { get; set; }
        public string EmployeeName { get; set; }
        public string SelectedDepartment { get; set; }
        public string SelectedJob { get; set; }
        public string EmployeePunchInTime { get; set; }
        public string EmployeePunchOutTime { get; set; }
        public bool HasPunchOutTime { get; set; }
        public string PunchOverrideHours { get; set; }
        public string PunchNotes { get; set; }        
        public string PunchInIPAddress { get; set; }        
        public string PunchOutIPAddress { get; set; }      
        public double InLongitude { get; set; }
        public double InLatitude { get; set; }
        public string InAccuracy { get; set; }
        public double OutLongitude { get; set; }
        public double OutLatitude { get; set; }
        public string OutAccuracy { get; set; }
        /// <summary>
        /// The converter controls how this enum is read from and written to JSON by
        /// Newtonsoft.Json.
        /// </summary>
        [JsonConverter(typeof(EnumJsonConverter<PunchType>))]
        public PunchType PunchRecordType { get; set; }
        public bool IsOverridden { get; set; }
        public TextDecorations OverrideDecoration {
            get
            {
                // Overridden records are drawn struck through; Hours does not check IsOverridden,
                // so such records still count there.
                if (IsOverridden) { return TextDecorations.Strikethrough; }
                return TextDecorations.None;
            }
        }
        public string RecordLabel
        {
            get
            {
                // Any type other than these three gives an empty label.
                if (PunchRecordType == PunchType.Punch) { return "Punch"; }
                else if (PunchRecordType == PunchType.CheckIn) { return "Check In"; }
                else if (PunchRecordType == PunchType.HoursOnly) { return "Hours"; }
                return "";
            }
        }
        public string TimeLabel
        {
            get
            {
                if (PunchRecordType == PunchType.Punch)
                {
                    var dtIn = TryConvert.ToDateTime(EmployeePunchInTime);
                    // A DateTime.MinValue result is treated as an unreadable time and leaves the
                    // label empty.
                    if (dtIn != DateTime.MinValue)
                    {
                        // A same-day punch from 9:00 to 17:30 gives "9:00 AM - 5:30 PM" with the
                        // "h:mm tt" pattern; without a usable out time it stays "9:00 AM -".
                        var tX = dtIn.ToStringN("h:mm tt") + " -";
                        if (HasPunchOutTime)
                        {
                            var dtOut = TryConvert.ToDateTime(EmployeePunchOutTime);
                            if (dtOut != DateTime.MinValue)
                            {
                                var formatString = "h:mm tt";
                                // if dates don't match, include the date in the label
                                if (dtIn.Date != dtOut.Date) { formatString = "M/d " + formatString; }
                                tX += " " + dtOut.ToStringN(formatString);
                            }
                        }
                        return tX;
                    }
                }
                else if (PunchRecordType == PunchType.CheckIn)
                {
                    var dtIn = TryConvert.ToDateTime(EmployeePunchInTime);
                    if (dtIn != DateTime.MinValue)
                    {
                        // A check-in shows one time prefixed with "@", for example "@8:15 AM".
                        return "@" + dtIn.ToStringN("h:mm tt");
                    }
                }
                else if (PunchRecordType == PunchType.HoursOnly && TryConvert.TryParseFloat(PunchOverrideHours, out var nH))
                {
                    // Hours-only records show the override to one decimal: 7.5 gives "7.5" and 8
                    // gives "8.0". An unparseable value falls through to "".
                    return string.Format("{0:0.0}", nH);
                }
                return "";
            }
        }
        public double Hours
        {
            get
            {
                // Only closed punches and hours-only records add hours; check-ins and unparseable
                // values give 0.
                var result = 0.0;
                if (PunchRecordType == PunchType.Punch)
                {
                    if (HasPunchOutTime)
                    {
                        var dtIn = TryConvert.ToDateTime(EmployeePunchInTime);
                        var dtOut = TryConvert.ToDateTime(EmployeePunchOutTime);
                        if (dtIn != DateTime.MinValue && dtOut != DateTime.MinValue)
                        {
                            var ts = (dtOut - dtIn);
                            // A span that runs backwards stays 0 instead of going negative; 9:00
                            // to 17:30 on one day gives 8.5.
                            if (ts.TotalHours >= 0) { result = ts.TotalHours; }
                        }
                    }
                }
                else if (PunchRecordType == PunchType.HoursOnly && TryConvert.TryParseFloat(PunchOverrideHours, out var nH))
                {
                    result = nH;
                }
                return result;
            }
        }
        public string HoursLabel
        {
            get
            {
                // For punches the label appears once EmployeePunchOutTime has text, while Hours
                // also needs HasPunchOutTime, so text alone gives "0.0h". Hours-only records
                // always get a label, which reads "0.0h" when the override doesn't parse.
                if (PunchRecordType == PunchType.HoursOnly || (PunchRecordType == PunchType.Punch && !string.IsNullOrEmpty(EmployeePunchOutTime)))
                {
                    return string.Format("{0:0.0}h", Hours); 
                }
                return "";
            }
        }
    }
}
