/*
 * Holds one row of the schedule view: date, day, times and location as strings, plus a
 * Xamarin.Forms box color.
 */
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    public class ScheduleModel
    {
        public string EventDate { get; set; }

        public string EventDay { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public string Location { get; set; }

        public Color Boxcolor { get; set; }
    }
}
