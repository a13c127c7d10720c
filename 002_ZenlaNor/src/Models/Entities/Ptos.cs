/*
 * Groups PTO summaries and the employee list for one account and employee.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class Ptos
    {
        public string AccountID { get; set; }

        public string EmployeeID { get; set; }

        public List<Pto> PTOSummaryList { get; set; }

        public List<ListItem> EmployeeList { get; set; }
    }
}
