/*
 * Holds the state of an employee's punch screen. It carries the punch status, department and job,
 * local time in rounded and unrounded form, and log and time card IDs. It also has the flags that
 * allow job, task, customer and project selection, and the flags for entering tips, bonuses,
 * commission and units of work. Customer, project and task choices appear both here and inside
 * ProjectCosting. Several ListItem lists feed the pickers.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class Punch
    {
        public string EmployeeID { get; set; }

        public string Punchstatus { get; set; }

        public string SelectedDepartment { get; set; }

        public string SelectedJob { get; set; }

        public string EmployeeName { get; set; }

        public string EmployeeLocalTime { get; set; }

        /// <summary>
        /// Sits next to EmployeeLocalTime; PunchRounding holds the rounding setting that applies to
        /// punches.
        /// </summary>
        public string EmployeeLocalTimeUnRounded { get; set; }

        public string PunchLogID { get; set; }

        public string TimeCardEntryID { get; set; }

        public string EmployeePunchInTime { get; set; }

        public string EmployeePunchOutTime { get; set; }

        public string EmployeeDepartmentTransfering { get; set; }

        /// <summary>
        /// These permissions are strings, while the Allow flags for tips, bonuses, commission and
        /// units of work are bools. Code that reads them must treat the two kinds differently.
        /// </summary>
        public string AllowJobSwitching { get; set; }

        public string AllowTaskSelection { get; set; }

        public string AllowCustomerSelection { get; set; }

        public string AllowProjectSelection { get; set; }

        public string AllowEmployeePunchNotes { get; set; }

        public bool AllowEnteringTips { get; set; }

        public bool AllowEnteringBonuses { get; set; }

        public bool AllowEnteringCommission { get; set; }

        public bool AllowEnteringUnitsOfWork { get; set; }

        public string PunchRounding { get; set; }

        public string TimeCardPermission { get; set; }

        public string CurrentIPAddress { get; set; }

        public string PunchRules { get; set; }

        /// <summary>
        /// Each customer, project and task choice is held as a display value plus a separate ID, so
        /// both must be set together.
        /// </summary>
        public string SelectedCustomer { get; set; }

        public string SelectedCustomerID { get; set; }

        public string SelectedProject { get; set; }

        public string SelectedProjectID { get; set; }


        public string SelectedTask { get; set; }

        public string SelectedTaskID { get; set; }

        /// <summary>
        /// An integer ID for the employee's UTC offset; UTCOffsets holds the list of options.
        /// </summary>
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

        public string EmployeeMessage { get; set; }

        public List<Attachment> PunchOutAttachments { get; set; }
    }
}
