/*
 * Short form of a way embedded in WayOccurrenceDetails, with its distance and encoded path.
 */
namespace VellaTec.Client.Application.Model
{
    public class WaySummary
    {
        public int WayID { get; set; }
        public string Name { get; set; }
        public WayType Type { get; set; }
        public WayMode Mode { get; set; }
        public bool IsRecurrent { get; set; }
        public Distance Distance { get; set; }
        public string EncodedPoints { get; set; }
    }
}
