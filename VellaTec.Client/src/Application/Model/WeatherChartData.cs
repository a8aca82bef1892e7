/*
 * Chart point for display; several values that are doubles in Weather are whole numbers here.
 */
using System;

namespace VellaTec.Client.Application.Model
{
    /// <summary>
    /// One chart point; the charts bind to the property names.
    /// </summary>
    public class WeatherChartData
    {
        /// <summary>
        /// A DateTime, unlike the DateTimeOffset in Weather, so no offset is kept.
        /// </summary>
        public DateTime Date { get; set; }
        public WeatherCondition Condition { get; set; }
        public WeatherWarningType Warning { get; set; }
        public bool Night { get; set; }
        public int Temperature { get; set; }
        public int PrecipitationProbability { get; set; }
        public double Rain { get; set; }
        public double Snow { get; set; }
        public int Clouds { get; set; }
        public int Humidity { get; set; }
        public double Pressure { get; set; }
        public double Visibility { get; set; }
        public double UVIndex { get; set; }
        public int Wind { get; set; }
        public double WindGust { get; set; }
        public float WindDirection { get; set; }
        /// <summary>
        /// Nullable so a point can have no offset, whereas WeatherOffset always carries one.
        /// </summary>
        public int? OffsetInMinutes { get; set; }
        public bool IsHidden { get; set; }
    }
}
