/*
 * Supplies grouped collections of TimeCardItem rows for list views, plus a totals record for a pay
 * period. GroupData and GroupListData are themselves observable collections, so adding rows
 * notifies bound lists. Their header properties, such as LongName and the sums, are plain and
 * raise no notifications.
 */
using System.Collections.ObjectModel;

namespace ZenlaNor.Models.Entities
{
    // For List Solution
    public class GroupListData : ObservableCollection<TimeCardItem>
    {
        public string LongName { get; set; }
        public string ShortName { get; set; }

    }

    // For listView
    public class GroupData : ObservableCollection<TimeCardItem>
    {
        public string LongName { get; set; }
        public string EmployeeID { get; set; }
        public string EmaployeeName { get; set; }
        public string ShortName { get; set; }
        public float RegularSum { get; set; }
        public float OverTimeSum { get; set; }
        public float OtherSum { get; set; }
        public float TotalSum { get; set; }
        public string PunchInOutInfo { get; set; }
        public string DayCustom { get; set; }
        public bool IsApproved { get; set; }
    }

    public class TimecardHoursWorkedTotals
    {
        /// <summary>
        /// These totals are strings, whereas GroupData keeps its sums as floats.
        /// </summary>
        public string CurrentPayPeriod { get; set; }
        public string TotalHours { get; set; }
        public string RegularHours { get; set; }
        public string OTHours { get; set; }
        public string OtherHours { get; set; }
    }
}
