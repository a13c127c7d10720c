/*
 * Holds one employee's punch-in rule data: account and employee IDs, status and message text, the
 * current IP address, a mobile punch rule, and the locations that rule covers.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class EmployeePunchInRule
    {
        public string AccountID { get; set; }

        public string EmployeeID { get; set; }

        public string Status { get; set; }

        public string Message { get; set; }

        public string CurrentIPAddress { get; set; }

        public string EmployeeMobilePunchRule { get; set; }

        public List<LocationListItem> LocationList { get; set; }
    }
}
