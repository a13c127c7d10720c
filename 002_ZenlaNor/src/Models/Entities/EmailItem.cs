/*
 * One email recipient choice: the address, name and role, and the icon shown when it is checked.
 */
namespace ZenlaNor.Models.Entities
{
    public class EmailItem
    {
        public string AccountID { get; set; }
        public string EmailAddress { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public string CheckedIcon { get; set; }
    }
}
