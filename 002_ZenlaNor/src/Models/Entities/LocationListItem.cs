/*
 * Describes one location that a punch rule refers to. It holds the ID, name and rule, and keeps
 * the latitude, longitude and proximity as strings.
 */
namespace ZenlaNor.Models.Entities
{
    public class LocationListItem
    {
        public string AccountID { get; set; }

        public string LocationID { get; set; }

        public string LocationName { get; set; }

        public string PunchRule { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string Proximity { get; set; }
    }
}
