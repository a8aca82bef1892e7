/*
 * Forecast response for a place, with hourly and short-range lists in the given units.
 */
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class WeatherPlace : ResponseBase
    {
        public Units Units { get; set; }
        public List<Weather> HourlyForecasts { get; set; }
        public List<Weather> ShortRangeForecasts { get; set; }
    }
}
