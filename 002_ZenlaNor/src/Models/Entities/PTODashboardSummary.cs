/*
 * Holds two counts for the PTO dashboard: employees off today and employees off this week.
 */
namespace ZenlaNor.Models.Entities
{
    public class PTODashboardSummary
    {
        public int OffTodayTotal { get; set; }
        public int OffThisWeekTotal { get; set; }
    }
}
