/*
 * Holds one day of a PTO request: the date, weekday, hours, and an optional linked time card entry
 * ID.
 */
namespace ZenlaNor.Models.Entities
{
    public class PtoRequestDetailListItem
    {
        public string AccountID { get; set; }

        public string PTORequestDetailID { get; set; }

        public string PTORequestID { get; set; }

        public string RequestDate { get; set; }

        public string RequestDayOfWeek { get; set; }

        public string HoursPerDay { get; set; }

        public string TimeCardEntryID { get; set; }
    }
}
