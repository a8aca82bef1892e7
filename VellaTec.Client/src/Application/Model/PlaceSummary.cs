/*
 * A place: its integer PlaceID, name, country code string and GeoCoordinate location.
 */
namespace VellaTec.Client.Application.Model
{
    public class PlaceSummary
    {
        public int PlaceID { get; set; }
        public string Name { get; set; }
        public string CountryCode { get; set; }
        public GeoCoordinate Location { get; set; }
    }
}
