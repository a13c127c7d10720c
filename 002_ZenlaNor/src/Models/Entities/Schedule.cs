/*
 * Holds one scheduled shift, with its dates, recurrence fields, employee, location and notes. The
 * display values are computed on each read: start and end times, day, and color come from DateUtil
 * and CommonData, and LocationNotes joins the location with the notes.
 */
using ZenlaNor.Helpers;
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    public class Schedule
    {
        public string AccountID { get; set; }
        public string ShiftDefinationPID { get; set; }
        public string IsMultiDay { get; set; }

        public string DayXOf { get; set; }
        public string RecurringDays { get; set; }
        public string MonthName { get; set; }
        public string DayOfMonth { get; set; }
        public string ShiftNotes { get; set; }
        public string ItemDateTime { get; set; }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public string ScheduleShiftID { get; set; }
        public string EmployeeID { get; set; }
        public string LocationID { get; set; }
        public string EmployeeName { get; set; }
        public string LocationName { get; set; }
        public string ScheduleNotes { get; set; }
        public int ColorIndex { get; set; }
        /// <summary>
        /// Returns the result of DateUtil for StartDateTime. If the string changes, the displayed
        /// time changes on the next read.
        /// </summary>
        public string StartTime => DateUtil.GetTimeFromDate(StartDateTime);

        public string EndTime => DateUtil.GetTimeFromDate(EndDateTime);

        public string DayCustom => DateUtil.GetDayFromDate(ItemDateTime);
        /// <summary>
        /// ColorIndex is an int that CommonData maps to a color code string for display.
        /// </summary>
        public string ColorCustom => CommonData.GetColorCodeFromScheduleColor(ColorIndex);
        /// <summary>
        /// With a location name of "L" and notes "N", this gives "L: N". If the location name is
        /// null or empty, only ScheduleNotes is returned, with no prefix.
        /// </summary>
        public string LocationNotes => !string.IsNullOrEmpty(LocationName) ? LocationName + ": " + ScheduleNotes : ScheduleNotes ;
    }
}
