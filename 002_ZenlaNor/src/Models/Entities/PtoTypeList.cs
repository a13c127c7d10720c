/*
 * Describes a PTO type option and carries a SelectedValue flag for picker state.
 */
namespace ZenlaNor.Models.Entities
{
    public class PtoTypeList
    {
        public string AccountID { get; set; }

        public string PTOType { get; set; }

        public string PTOMode { get; set; }

        public string PTOTypeLabel { get; set; }

        public bool SelectedValue { get; set; }
    }
}
