/*
 * Defines the timecard data for a pay period. TimeCard bundles per-day rows, subtotals, grand
 * totals, summaries, pay periods and approvals, and TimeCardItem is one such row.
 * TimeCardSaveRequest carries an edited entry together with its earlier values. TimeCardApproval
 * records who approved an employee's date range. Many hours, amounts and dates are strings, so
 * callers parse them before any arithmetic.
 */
using Newtonsoft.Json;
using ZenlaNor.Helpers;
using System;
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{


    /// <summary>
    /// No list has an initializer, so each stays null until assigned; each list is a separate
    /// section of the card.
    /// </summary>
    public class TimeCard
    {
        public string AccountID { get; set; }
        public string CurrentWorkPeriod { get; set; }
        public List<TimeCardItem> TimeCardDailyList { get; set; }
        public List<TimeCardItem> TimeCardSubTotalList { get; set; }
        public List<ListItem> PayPeriodList { get; set; }
        public List<TimeCardItem> TimeCardGrandTotalList { get; set; }
        public List<TimeCardItem> TimeCardSummaryList { get; set; }
        public List<TimeCardApproval> TimeCardApprovals { get; set; }

    }

    /// <summary>
    /// TotalHours and RegularHours are strings, while overtime and leave hours are floats, so code
    /// totaling a row must parse the first two but can add the float fields directly.
    /// </summary>
    public class TimeCardItem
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
        public float OverTime1Hours { get; set; }
        public float OverTime2Hours { get; set; }
        public float OverTime3Hours { get; set; }
        public float VacationHours { get; set; }
        public float HolidayHours { get; set; }
        public float SickHours { get; set; }
        public float Personalhours { get; set; }
        public float OverTimeSum { get; set; }
        public float OTSum { get; set; }
        public string FirstPunchInDateTime { get; set; }
        public string LastPunchOutDateTime { get; set; }
        public string GroupCount { get; set; }
        public bool IsFooter { get; set; }
        public string SubTotal { get; set; }
        public string PunchOverrideHours { get; set; }
        /// <summary>
        /// Both are computed by DateUtil on each read from the stored date strings, so they are
        /// never stored and follow any change to those strings.
        /// </summary>
        public string DayCustom { get => DateUtil.GetDayFromDate(TimeCardEntryDate); }
        public string PunchInOutInfo { get => DateUtil.GetPunchInOutTimeInfo(FirstPunchInDateTime, LastPunchOutDateTime); }
    }

    /// <summary>
    /// Pairs each editable value with a Prev copy, so one save carries both the values before the
    /// edit and the new ones. The current identifiers are longs while the Prev identifiers are
    /// strings, so copying between them needs conversion.
    /// </summary>
    public class TimeCardSaveRequest
    {
        public long AccountID { get; set; }

        public string AccountKey { get; set; }

        /// <summary>
        /// Fully qualified to the Core DeviceInfo class, which is separate from the string
        /// DeviceInfo on AuthenticationInfo.
        /// </summary>
        public ZenlaNor.Models.Core.DeviceInfo DeviceInfo { get; set; }
        public long AdminID { get; set; }
        public long ManagerID { get; set; }
        public long SignedOnEmployeeID { get; set; }
        public string PrevTimeCardEntryID { get; set; }
        public string PrevEmployeeID { get; set; }
        public string PrevEntryDate { get; set; }
        public string PrevTotalHours { get; set; }
        public string PrevRegularHours { get; set; }
        public string PrevOverTime1Hours { get; set; }
        public string PrevOverTime2Hours { get; set; }
        public string PrevOverTime3Hours { get; set; }
        public string PrevVacationHours { get; set; }
        public string PrevHolidayHours { get; set; }
        public string PrevSickHours { get; set; }
        public string PrevPersonalHours { get; set; }
        public string PrevNote { get; set; }        
        public string PrevTipAmount { get; set; }
        public string PrevBonusAmount { get; set; }
        public string PrevCommissionAmount { get; set; }
        /// <summary>
        /// Tip, bonus and commission amounts are strings like the hours, so they also need parsing
        /// before use.
        /// </summary>
        public string TipAmount { get; set; }
        public string BonusAmount { get; set; }
        public string CommissionAmount { get; set; }
        public long TimeCardEntryID { get; set; }
        public long EmployeeID { get; set; }
        public string EntryDate { get; set; }
        public string TotalHours { get; set; }
        public string RegularHours { get; set; }
        public string OverTime1Hours { get; set; }
        public string OverTime2Hours { get; set; }
        public string OverTime3Hours { get; set; }
        public string VacationHours { get; set; }
        public string HolidayHours { get; set; }
        public string SickHours { get; set; }
        public string PersonalHours { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// Unlike the string dates elsewhere in this file, these dates are DateTime; StartDate to
    /// EndDate is the approved span for EmployeeID.
    /// </summary>
    public class TimeCardApproval
    {
        public long EmployeeID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        
        public string ApprovedBy { get; set; }
        public DateTime ApprovedDate { get; set; }
        public string ApprovedByRole { get; set; }

        public string UserTyped { get; set; }
    }
}
