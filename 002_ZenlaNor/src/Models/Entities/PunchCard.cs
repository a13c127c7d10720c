/*
 * Holds the punch data sent when an employee punches in or out. It covers the same ground as Punch
 * and adds the account ID, punch notes, IP violation and location-recording settings, and a
 * punch-before-time limit. It also adds decimal amounts for tips, bonuses, commission and units of
 * work, plus attachment lists for both punch-in and punch-out. When Json.NET serializes this
 * class, PunchRecordType goes through a custom converter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;

namespace ZenlaNor.Models.Entities
{
    public class PunchCard
    {
        public string AccountID { get; set; }

        public string EmployeeID { get; set; }

        public string PunchStatus { get; set; }

        public string SelectedDepartment { get; set; }

        public string SelectedJob { get; set; }

        public string EmployeeName { get; set; }

        public string EmployeeLocalTime { get; set; }

        public string PunchLogID { get; set; }

        public string TimeCardEntryID { get; set; }

        public string EmployeePunchInTime { get; set; }

        public string EmployeePunchOutTime { get; set; }

        public string EmployeeDepartmentTransfering { get; set; }

        public string AllowJobSwitching { get; set; }

        public string AllowTaskSelection { get; set; }

        public string AllowCustomerSelection { get; set; }

        public string AllowProjectSelection { get; set; }

        public bool AllowEnteringTips { get; set; }

        public bool AllowEnteringBonuses { get; set; }

        public bool AllowEnteringCommission { get; set; }

        public bool AllowEnteringUnitsOfWork { get; set; }

        /// <summary>
        /// Stored as a string exactly as received; no parsing into a time happens here.
        /// </summary>
        public string DoNotAllowPunchingBeforeTime { get; set; }

        public string PunchNotes { get; set; }

        public string PunchRounding { get; set; }

        public string TimeCardEntryDate { get; set; }

        public string PunchOverHours { get; set; }

        public string TimeCardPermission { get; set; }

        public string EmployeeMessage { get; set; }

        public string CurrentIPAddress { get; set; }

        public string PunchRules { get; set; }

        public string IPViolationStatus { get; set; }

        public string RecordPunchLocation { get; set; }

        public string SelectedCustomer { get; set; }

        public string SelectedProject { get; set; }

        public string SelectedTask { get; set; }

        public string SelectedCustomerID { get; set; }

        public string SelectedProjectID { get; set; }

        public string SelectedTaskID { get; set; }

        /// <summary>
        /// The amounts are decimal, not string, so they serialize as numbers. Each defaults to 0
        /// when not set.
        /// </summary>
        public decimal TipAmount { get; set; }

        public decimal BonusAmount { get; set; }

        public decimal CommissionAmount { get; set; }

        public decimal UnitsOfWorkAmount { get; set; }

        public int UTCId { get; set; }

        public string CompanyName { get; set; }

        public List<ListItem> EmployeeList { get; set; }

        public List<ListItem> DepartmentList { get; set; }

        public List<ListItem> JobList { get; set; }

        public List<ListItem> UTCOffsets { get; set; }

        public List<ListItem> PayPeriodTypeList { get; set; }

        public List<ListItem> PunchRoundingList { get; set; }

        public List<ListItem> PayPeriodFirstStartDayList { get; set; }

        public ProjectCostingList ProjectCosting { get; set; }
        /// <summary>
        /// Json.NET uses EnumJsonConverter&lt;PunchType&gt; to read and write this enum, in place
        /// of its default numeric form. Any change to PunchType values also affects the JSON this
        /// converter produces.
        /// </summary>
        [JsonConverter(typeof(EnumJsonConverter<PunchType>))]
        public PunchType PunchRecordType { get; set; }
        public List<Attachment> PunchInAttachments { get; set; }

        public List<Attachment> PunchOutAttachments { get; set; }
    }
}
