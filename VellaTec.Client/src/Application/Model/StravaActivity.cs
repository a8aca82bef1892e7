/*
 * Strava activity deserialised by Newtonsoft, with the elapsed_time and average_speed keys mapped
 * to renamed properties and a Mode derived from Type.
 */
using System;
using Newtonsoft.Json;

namespace VellaTec.Client.Application.Model
{
    public class StravaActivity
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public double Distance { get; set; }

        [JsonProperty("elapsed_time")]
        public double Duration { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Only an exact "Run" or "Walk" gives Walk; every other Type, including null, gives Bike.
        /// </summary>
        public WayMode Mode 
        { 
            get
            {
                switch (Type)
                {
                    case "Run":
                    case "Walk":
                        return WayMode.Walk;
                    default:
                        return WayMode.Bike;
                }
            }
        }

        public StravaMap Map { get; set; }
        [JsonProperty("average_speed")]
        public double AverageSpeedInMeterSecond { get; set; }
    }
}
