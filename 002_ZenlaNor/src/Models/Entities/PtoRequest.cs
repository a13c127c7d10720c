/*
 * Bundles the PTO types, employees and existing requests for one account and employee.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class PtoRequest
    {
        public string AccountID { get; set; }

        public string EmployeeID { get; set; }

        public List<PtoTypeListItem> PTOTypes { get; set; }

        public List<ListItem> EmployeeList { get; set; }

        public List<PtoListItem> PTOList { get; set; }

    }
}
