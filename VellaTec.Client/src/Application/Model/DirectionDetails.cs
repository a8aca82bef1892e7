/*
 * Holds directions: steps, an encoded path, the distance in metres and in the chosen unit, and the
 * duration.
 */
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class DirectionDetails
    {
        public List<DirectionStep> Steps { get; set; }
        public string EncodedPoints { get; set; }
        /// <summary>
        /// In metres.
        /// </summary>
        public double MetricDistance { get; set; }
        /// <summary>
        /// In DistanceUnit.
        /// </summary>
        public double Distance { get; set; }
        public DistanceUnit DistanceUnit { get; set; }
        /// <summary>
        /// In seconds.
        /// </summary>
        public double Duration { get; set; }

        /// <summary>
        /// Decodes on each call rather than caching, so the point list is rebuilt from
        /// EncodedPoints every time.
        /// </summary>
        public List<GeoCoordinate> DecodePoints() => GeoCoordinate.DecodePoints(EncodedPoints);
    }
}
