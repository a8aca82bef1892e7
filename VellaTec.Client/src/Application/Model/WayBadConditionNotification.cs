/*
 * Bad-weather payload for a way: its name, StartDate as a long, and the weather condition,
 * precipitation probability and temperature.
 */
namespace VellaTec.Client.Application.Model
{
    public class WayBadConditionNotification
    {
        public WeatherCondition WeatherCondition { get; set; }
        public double PrecipitationProb { get; set; }
        public double Temperature { get; set; }
        public string WayName { get; set; }
        public long StartDate { get; set; }
    }
}
