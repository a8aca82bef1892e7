/*
 * Strava segment result: Newtonsoft fills Type from the activity_type JSON key, Mode is derived
 * from Type, and Map holds the segment's StravaMap.
 */
using System;
using Newtonsoft.Json;

namespace VellaTec.Client.Application.Model
{
    public class GetStravaSegmentResponse : ResponseBase
    {
        [JsonProperty("activity_type")]
        public string Type { get; set; }

        /// <summary>
        /// The match is case-sensitive: only exactly "Run" maps to Walk, and any other text,
        /// including null, maps to Bike.
        /// </summary>
        public WayMode Mode
        {
            get
            {
                switch (Type)
                {
                    case "Run":
                        return WayMode.Walk;
                    default:
                        return WayMode.Bike;
                }
            }
        }
        public StravaMap Map { get; set; }
    }
}
