/*
 * One event log record: the account and user identity, the device's local time, a list of log
 * tables, and a title and body text.
 */
using System;

namespace ZenlaNor.Models.Entities
{
    public class EventLog
    {
        public long AccountID { get; set; }
        public string AccountKey { get; set; }
        public long EmployeePID { get; set; }
        public long ManagerPID { get; set; }
        public long AdditionalAdminPID { get; set; }
        public string UserName { get; set; }
        public string UserRole { get; set; }
        public string LogTablesList { get; set; }
        public DateTime DeviceDateTime { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
    }
}
