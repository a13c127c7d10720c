/*
 * Describes a PTO type option: its code, label and mode.
 */
namespace ZenlaNor.Models.Entities
{
    public class PtoTypeListItem
    {
        public string AccountID { get; set; }

        public string PTOType { get; set; }

        public string PTOTypeLabel { get; set; }

        public string PTOMode { get; set; }
    }
}
