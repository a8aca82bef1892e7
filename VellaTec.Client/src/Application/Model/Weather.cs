/*
 * One forecast point at a date: the condition, the warning, day or night, and the measured values.
 */
using System;

namespace VellaTec.Client.Application.Model
{
    public class Weather
    {
        public DateTimeOffset Date { get; set; }
        public WeatherCondition Condition { get; set; }
        public WeatherWarningType Warning { get; set; }
        public bool Night { get; set; }
        public double Temperature { get; set; }
        /// <summary>
        /// A double here, while WeatherChartData keeps the probability as an int.
        /// </summary>
        public double PrecipitationProb { get; set; }
        public double Rain { get; set; }
        public double Snow { get; set; }
        public double Clouds { get; set; }
        public double Humidity { get; set; }
        public double Pressure { get; set; }
        public double Visibility { get; set; }
        public double UVIndex { get; set; }
        /// <summary>
        /// A double here, while WeatherChartData keeps the wind as an int.
        /// </summary>
        public double Wind { get; set; }
        public double WindGust { get; set; }
        /// <summary>
        /// In degrees, where the wind comes from.
        /// </summary>
        public float WindDirection { get; set; }
    }
}
