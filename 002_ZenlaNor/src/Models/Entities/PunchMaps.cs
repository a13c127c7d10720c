/*
 * Bundles the map locations with the punches in a date range for one employee.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class PunchMaps
    {
        public string AccountID { get; set; }

        public List<PunchMap> LocationList { get; set; }

        public string StartEndDate { get; set; }

        public string EmployeeID { get; set; }

        public List<PunchsList> PunchList { get; set; }
    }
}
