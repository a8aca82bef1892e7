/*
 * Converts between Weather, WeatherOffset and WeatherChartData, and derives the opposite wind
 * direction. ToChartData truncates measurements to int and shifts the date to local time.
 * ToWeather copies the values back without restoring the lost fractions, so a round trip loses
 * precision.
 */
using System;

namespace VellaTec.Client.Application.Model
{
    public static class WeatherExtensions
    {
        public static WeatherChartData ToChartData<TWeather>(this TWeather source)
            where TWeather : Weather
        {
            // All three converters return null for a null source instead of throwing.
            if (source == null)
            {
                return null;
            }

            // The int casts truncate toward zero, so 21.7° becomes 21 and -3.9° becomes -3. Date
            // is converted to local time and its offset is dropped, leaving a wall-clock DateTime.
            var data = new WeatherChartData()
            {
                Condition = source.Condition,
                Date = source.Date.ToLocalTime().DateTime,
                Temperature = (int)source.Temperature,
                PrecipitationProbability = (int)source.PrecipitationProb,
                Clouds = (int)source.Clouds,
                Humidity = (int)source.Humidity,
                Wind = (int)source.Wind,
                WindGust = source.WindGust,
                WindDirection = source.WindDirection,
                Visibility = source.Visibility,
                UVIndex = source.UVIndex,
                Warning = source.Warning,
                Rain = source.Rain,
                Snow = source.Snow,
                Pressure = source.Pressure,
                Night = source.Night
            };

            return data;
        }

        public static WeatherChartData ToChartData(this WeatherOffset source)
        {
            if (source == null)
            {
                return null;
            }

            // Reuses the generic conversion, which is allowed because WeatherOffset must derive
            // from Weather, then adds the one extra field.
            var data = source.ToChartData<WeatherOffset>();
            data.OffsetInMinutes = source.OffsetInMinutes;

            return data;
        }

        public static Weather ToWeather(this WeatherChartData source)
        {
            if (source == null)
            {
                return null;
            }

            // OffsetInMinutes is not carried over, and the int values widen back without the
            // fractions they lost.
            var weather = new Weather()
            {
                Condition = source.Condition,
                Date = source.Date,
                Temperature = source.Temperature,
                PrecipitationProb = source.PrecipitationProbability,
                Clouds = source.Clouds,
                Humidity = source.Humidity,
                Wind = source.Wind,
                WindGust = source.WindGust,
                WindDirection = source.WindDirection,
                Visibility = source.Visibility,
                UVIndex = source.UVIndex,
                Warning = source.Warning,
                Rain = source.Rain,
                Snow = source.Snow,
                Pressure = source.Pressure,
                Night = source.Night
            };

            return weather;
        }

        public static float GetWindDirection(this Weather source)
        {
            // Adds 180 and brings values above 360 back down: 270 gives 450 and then 90, while 90
            // gives 270.
            var opposite = source.WindDirection + 180;
            if (opposite > 360)
            {
                opposite = source.WindDirection - 180;
            }
            
            return opposite;
        }
    }
}
