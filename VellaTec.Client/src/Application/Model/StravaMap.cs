/*
 * Strava map data: a Polyline, and a SummaryPolyline read from the summary_polyline JSON key.
 */
using Newtonsoft.Json;

namespace VellaTec.Client.Application.Model
{
    public class StravaMap
    {
        public string Polyline { get; set; }
        [JsonProperty("summary_polyline")]
        public string SummaryPolyline { get; set; }
    }
}
