/*
 * Holds one PTO type summary row. Allotted or accrued, used and remaining hours are all kept as
 * strings, so any arithmetic needs parsing first. PTOTypeColor is a Xamarin.Forms color used for
 * display.
 */
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    public class Pto
    {
        public string PTOType { get; set; }
        public string AccountID { get; set; }
        public string PTOMode { get; set; }
        public string PTOTypeLabel { get; set; }
        public string AllottedAccruedHours { get; set; }
        public string UsedHours { get; set; }
        public string RemainingHours { get; set; }
        public string PTODescription { get; set; }
        public string PTOStartDate { get; set; }
        public string PTOEndDate { get; set; }
        public Color PTOTypeColor { get; set; }
        public string DisplaySummary { get; set; }
    }
}
