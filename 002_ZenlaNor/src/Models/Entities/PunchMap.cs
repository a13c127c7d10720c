/*
 * Describes a punch location for the map. It has the same fields as LocationListItem, plus a
 * Primary flag.
 */
namespace ZenlaNor.Models.Entities
{
    public class PunchMap
    {
        public string AccountID { get; set; }
        public string LocationID { get; set; }
        public string LocationName { get; set; }
        public string PunchRule { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Proximity { get; set; }
        public bool Primary { get; set; }
    }
}
