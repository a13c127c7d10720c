/*
 * A selectable list entry: an ID, the text shown, and whether it is selected.
 */
namespace ZenlaNor.Models.Entities
{
    public class ListItem
    {
        public string ID { get; set; }
        public string DisplayValue { get; set; }
        public bool SelectedValue { get; set; }
    }
}
