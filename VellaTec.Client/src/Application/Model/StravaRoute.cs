/*
 * Strava route with a numeric Type, an integer read from the estimated_moving_time JSON key, and a
 * StravaMap.
 */
using System;
using Newtonsoft.Json;

namespace VellaTec.Client.Application.Model
{
    public class StravaRoute
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public double Distance { get; set; }
        public int Type { get; set; }

        /// <summary>
        /// Type 2 maps to Walk; any other integer, including the default 0, maps to Bike.
        /// </summary>
        public WayMode Mode
        {
            get
            {
                switch (Type)
                {
                    case 2:
                        return WayMode.Walk;
                    default:
                        return WayMode.Bike;
                }
            }
        }

        [JsonProperty("estimated_moving_time")]
        public int EstimatedMovingTime { get; set; }
        public StravaMap Map { get; set; }
    }
}
