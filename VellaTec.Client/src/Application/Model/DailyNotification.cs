/*
 * Daily notification payload: precipitation probability, temperature, a bad-weather flag and the
 * WeatherCondition value.
 */
namespace VellaTec.Client.Application.Model
{
    public class DailyNotification
    {
        public double PrecipitationProb { get; set; }
        public double Temperature { get; set; }
        public bool BadWeatherCondition { get; set; }
        public WeatherCondition WeatherCondition { get; set; }
    }
}
