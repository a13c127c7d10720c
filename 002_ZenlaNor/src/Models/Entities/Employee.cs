/*
 * Carries one employee's identity, contact details, role list, and per-employee pay, overtime,
 * break and time-off overrides, all as settable properties. DisplayUserName is the only member
 * that computes anything. IsActive is the only one that starts with a value other than its type's
 * default.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// One employee as read and saved through IEmployee. The pay, PTO and rule settings are kept as
    /// the server's text values and sent back unchanged.
    /// </summary>
    public class Employee
    {
        public string EmployeeID { get; set; }
        public string EmployeeName { get; set; }
        /// <summary>
        /// EmployeeName "Last, First" shown as "First Last"; a name without a comma is shown as it
        /// stands.
        /// </summary>
        public string DisplayUserName
        {
            // Worked cases: "Smith, John" splits into "Smith" and " John" and gives "John Smith".
            // "Smith, John, Jr" yields three parts and still returns "John Smith", since parts
            // after the second are ignored. "Smith," gives " Smith" with a leading space, because
            // the empty second part trims to nothing before the space is added.
            get
            {
                // The null-conditional keeps a null EmployeeName from throwing: parts is then null
                // and the null name itself is returned.
                var parts = EmployeeName?.Split(',');
                return parts != null && parts.Length > 1 ? parts[1].Trim() + " " + parts[0].Trim() : EmployeeName;
            }
        }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmployeeNumber { get; set; }
        public string EmailAddress { get; set; }
        public string MobilePhoneNumber { get; set; }
        public string Password { get; set; }
        public string ManagerID { get; set; }
        public string DefaultDepartmentID { get; set; }
        public string LocalGMT { get; set; }
        public string AllowJobSelection { get; set; }
        public string EmployeeDepartmentTransfering { get; set; }
        /// <summary>
        /// The two invite choices are independent, so both, either or neither may be set.
        /// </summary>
        public bool IsSendEmailInviteChecked { get; set; }
        public bool IsSendTextInviteChecked { get; set; }
        public bool AllowPersonalEdit { get; set; }
        /// <summary>
        /// Starts as true, so a freshly constructed Employee is active until something sets it to
        /// false.
        /// </summary>
        public bool IsActive { get; set; } = true;
        /// <summary>
        /// Null until assigned; a new Employee has no list, so code adding roles must create one
        /// first.
        /// </summary>
        public List<OtherRoleItem> OtherRoles { get; set; }

        /// <summary>
        /// From here the override and time-off values, including dates, hours and pay rates, are
        /// text. Nothing in this class parses or checks them, so a rate or a date is only as valid
        /// as whatever set it.
        /// </summary>
        public string EmployeeAutoDeductBreak { get; set; }
        public string EmployeeBreakDuration { get; set; }
        public string EmployeeOvertime1After { get; set; }
        public string GPSTracking { get; set; }
        public string HolidayEndDate { get; set; }
        public string HolidayMaxHoursPerYear { get; set; }
        public string HolidayMode { get; set; }
        public string HolidayPayRate { get; set; }
        public string HolidayStartDate { get; set; }
        public string HolidayStartHours { get; set; }
        public string HolidayValue { get; set; }
        public string MobilePunchRule { get; set; }
        public string OverrideAdditionalOptions { get; set; }
        public string OverrideHolidayPTO { get; set; }
        public string OverrideJobCosting { get; set; }
        public string OverrideMobileRules { get; set; }
        public string OverrideOvertimeAndBreaks { get; set; }
        public string OverridePersonalPTO { get; set; }
        public string OverridePunchMessages { get; set; }
        public string OverrideSickPTO { get; set; }
        public string OverrideVacationPTO { get; set; }
        public string Overtime1PayRate { get; set; }
        public string Overtime2PayRate { get; set; }
        public string Overtime3PayRate { get; set; }
        public string PersonalEndDate { get; set; }
        public string PersonalMaxHoursPerYear { get; set; }
        public string PersonalMode { get; set; }
        public string PersonalPayRate { get; set; }
        public string PersonalStartDate { get; set; }
        public string PersonalStartHours { get; set; }
        public string PersonalValue { get; set; }
        public string PunchNotes { get; set; }
        public string RegularPayRate { get; set; }
        public string SickEndDate { get; set; }
        public string SickMaxHoursPerYear { get; set; }
        public string SickMode { get; set; }
        public string SickPayRate { get; set; }
        public string SickStartDate { get; set; }
        public string SickStartHours { get; set; }
        public string SickValue { get; set; }
        public string VacationEndDate { get; set; }
        public string VacationMaxHoursPerYear { get; set; }
        public string VacationMode { get; set; }
        public string VacationPayRate { get; set; }
        public string VacationStartDate { get; set; }
        public string VacationStartHours { get; set; }
        public string VacationValue { get; set; }
    }
}
