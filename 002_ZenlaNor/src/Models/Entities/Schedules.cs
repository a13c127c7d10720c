/*
 * Bundles the shifts for an account with the current schedule period and the picker lists for
 * employees, schedule ranges and schedule groups.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class Schedules
    {
        public string AccountID { get; set; }

        public string CurrentSchedulePeriod { get; set; }

        public List<ListItem> EmployeeList { get; set; }

        public List<ListItem> ScheduleRangeList { get; set; }

        public List<ListItem> ScheduleGroups { get; set; }

        public List<Schedule> ScheduleList { get; set; }
    }
}
