/*
 * Each picker list kind has an explicit number starting at one, so the default value zero matches
 * no member.
 */
namespace ZenlaNor.Enums
{
    /// <summary>
    /// Drop Down options to use on Employee/Department/ManagerPages
    /// </summary>
    public enum DropDownTypes
    {
        Department = 1,
        Manager = 2,
        TimeZone = 3,
        EmployeePermission = 4,
        TimeCardPermission = 5,
        PayPeriod = 6,
        PayPeriodFirstStartDay = 7,
        PayPeriodSecondStartDay = 8,
        Employee = 9,
        PunchRounding = 10,
        Job = 11,
        PayPeriodFromThru = 12,
        StartDayOfWeek = 13,
        ScheduleFromThru = 14,
        Customer = 15,
        Project = 16,
        Task = 17,
        /// <summary>
        /// With no explicit value, this member takes the next number after Task and equals 18.
        /// </summary>
        PTOType
    }
} 
