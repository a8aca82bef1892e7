// Replaces Strava's own athlete data: the shape of Data/strava.json
using Newtonsoft.Json;
using VellaTec.Client.Application.Model;

namespace VellaTecApi.Models
{
    public class StravaData
    {
        public List<StravaAthlete> Athletes { get; set; }
        public List<StravaDataSegment> Segments { get; set; }
    }

    public class StravaAthlete
    {
        public int Id { get; set; }
        public List<StravaActivity> Activities { get; set; }
        public List<StravaRoute> Routes { get; set; }
        // Ids of starred segments.
        public List<long> Starred { get; set; }
    }

    public class StravaDataSegment
    {
        public long Id { get; set; }
        public string Name { get; set; }
        // "Ride" or "Run".
        [JsonProperty("activity_type")]
        public string ActivityType { get; set; }
        public double Distance { get; set; }
        public string Polyline { get; set; }
    }
}
