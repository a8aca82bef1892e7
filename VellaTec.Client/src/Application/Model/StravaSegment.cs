/*
 * A segment flattened to its id, name and distance, with its polyline string in Points.
 */
namespace VellaTec.Client.Application.Model
{
    public class StravaSegment
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Points { get; set; }
        public double Distance { get; set; }
    }
}
