/*
 * A labelled hours total for one work type, with the hours kept as a string.
 */
namespace ZenlaNor.Models.Entities
{
    public class HoursWorkedByType
    {
        public string Type { get; set; }
        public string DisplayTitle { get; set; }
        public string Hours { get; set; }
    }
}
