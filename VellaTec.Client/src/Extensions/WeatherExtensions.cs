/*
 * Weather helpers: one converts Celsius to Fahrenheit, the other reduces several chart entries to
 * one summary entry. The summary keeps the highest condition and warning values and averages the
 * measurements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Extensions
{
    public static class WeatherExtensions
    {
        public static double ToFahrenheit(this double celsius)
        {
            // Rounded to three decimals: 20 gives 68 and 21.5 gives 70.7.
            return Math.Round(1.8 * celsius + 32, 3);
        }

        public static WeatherChartData GetTheWorst(this IEnumerable<WeatherChartData> weathers)
        {
            // An empty sequence returns null, since Average throws on an empty sequence.
            if (weathers.Count() == 0)
                return null;

            // Condition and Warning take the largest underlying enum value. The int casts truncate
            // averages toward zero, so temperatures 10 and 13 give 11. Snow stays fractional, and
            // Date and IsHidden come from the first entry.
            return new WeatherChartData
            {
                Condition = (WeatherCondition)weathers.Max(w => (int)w.Condition),
                Temperature = (int)weathers.Average(forecast => forecast.Temperature),
                Humidity = (int)weathers.Average(forecast => forecast.Humidity),
                Rain = (int)weathers.Average(forecast => forecast.Rain),
                Snow = weathers.Average(forecast => forecast.Snow),
                Clouds = (int)weathers.Average(forecast => forecast.Clouds),
                Wind = (int)weathers.Average(forecast => forecast.Wind),
                PrecipitationProbability = (int)weathers.Average(forecast => forecast.PrecipitationProbability),
                Date = weathers.First().Date,
                Warning = (WeatherWarningType)weathers.Max(w => (int)w.Warning),
                IsHidden = weathers.First().IsHidden
            };
        }
    }
}
