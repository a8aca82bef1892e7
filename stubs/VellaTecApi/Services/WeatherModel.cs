// Replaces the backend's weather provider with SYNTHETIC weather: a smooth deterministic field of place and time, no real forecast
using VellaTec.Client.Application.Model;

namespace VellaTecApi.Services
{
    /// <summary>
    /// Every value is a function of (latitude, longitude, time) only, so lists, occurrences,
    /// forecasts and radar tiles agree. Travelling waves of about 1 to 3 degrees move the
    /// clouds and rain over hours; temperature follows latitude, season and the solar hour.
    /// </summary>
    public static class WeatherModel
    {
        public static TWeather At<TWeather>(double lat, double lon, DateTimeOffset date, Units units) where TWeather : Weather, new()
        {
            var s = Sample(lat, lon, date);
            var imperial = units.DistanceUnit == DistanceUnit.Mile;
            var temperature = s.Temperature;
            var change = temperature - Sample(lat, lon, date.AddDays(-1)).Temperature;

            return new TWeather
            {
                Date = date,
                Condition = Condition(s),
                Warning = Warning(s, change),
                Night = s.SinElevation <= 0,
                Temperature = Math.Round(units.TemperatureUnit == TemperatureUnit.Fahrenheit ? temperature * 9 / 5 + 32 : temperature, 1),
                PrecipitationProb = Math.Round(s.PrecipitationProb),
                Rain = Math.Round(imperial ? s.Rain / 25.4 : s.Rain, 2),
                Snow = Math.Round(imperial ? s.Snow / 25.4 : s.Snow, 2),
                Clouds = Math.Round(s.Clouds),
                Humidity = Math.Round(s.Humidity),
                Pressure = Math.Round(imperial ? s.Pressure * 0.02953 : s.Pressure, imperial ? 2 : 0),
                Visibility = Math.Round(imperial ? s.Visibility / 1.609344 : s.Visibility, 1),
                UVIndex = Math.Round(s.SinElevation <= 0 ? 0 : 10 * s.SinElevation * s.SinElevation * (1 - 0.7 * s.Clouds / 100), 1),
                Wind = Math.Round(imperial ? s.Wind / 1.609344 : s.Wind),
                WindGust = Math.Round(imperial ? s.WindGust / 1.609344 : s.WindGust),
                WindDirection = (float)Math.Round(s.WindDirection)
            };
        }

        /// <summary>
        /// Condition rules, worst first: Storm when the gust reaches 60 km/h or the precipitation
        /// 7.5 mm/h; Snow when snow falls; Rain when rain falls; Cloudy from 60% clouds; else DrySky.
        /// </summary>
        private static WeatherCondition Condition(Values s)
        {
            if (s.WindGust >= 60 || s.Rain + s.Snow >= 7.5) return WeatherCondition.Storm;
            if (s.Snow > 0) return WeatherCondition.Snow;
            if (s.Rain > 0) return WeatherCondition.Rain;
            if (s.Clouds >= 60) return WeatherCondition.Cloudy;
            return WeatherCondition.DrySky;
        }

        /// <summary>
        /// Warning rules, most serious first: Extreme as Storm, or below -10 °C or above 35 °C;
        /// Precipitation from a 50% probability; Cloudy from 85% clouds; BrokenCloud from 60%;
        /// Colder or Warmer when 5 °C away from the same time the day before; else None.
        /// </summary>
        private static WeatherWarningType Warning(Values s, double change)
        {
            if (Condition(s) == WeatherCondition.Storm || s.Temperature <= -10 || s.Temperature >= 35) return WeatherWarningType.Extreme;
            if (s.PrecipitationProb >= 50) return WeatherWarningType.Precipitation;
            if (s.Clouds >= 85) return WeatherWarningType.Cloudy;
            if (s.Clouds >= 60) return WeatherWarningType.BrokenCloud;
            if (change <= -5) return WeatherWarningType.Colder;
            if (change >= 5) return WeatherWarningType.Warmer;
            return WeatherWarningType.None;
        }

        public class Values
        {
            public double Temperature, PrecipitationProb, Rain, Snow, Clouds, Humidity, Pressure, Visibility, Wind, WindGust, WindDirection, SinElevation;
        }

        // Metric values: °C, %, mm/h, mb, km, km/h.
        public static Values Sample(double lat, double lon, DateTimeOffset date)
        {
            double h = date.ToUnixTimeSeconds() / 3600d;
            double n1 = Wave(lat, lon, h, 0), n2 = Wave(lat, lon, h, 1), n3 = Wave(lat, lon, h, 2), n4 = Wave(lat, lon, h, 3), n5 = Wave(lat, lon, h, 4);
            var s = new Values();

            var utc = date.UtcDateTime;
            double solarHour = ((utc.TimeOfDay.TotalHours + lon / 15) % 24 + 24) % 24;
            double season = Math.Cos(2 * Math.PI * (utc.DayOfYear + 10) / 365.25);
            double declination = -23.44 * season * Math.PI / 180, phi = lat * Math.PI / 180;
            s.SinElevation = Math.Sin(phi) * Math.Sin(declination) + Math.Cos(phi) * Math.Cos(declination) * Math.Cos((solarHour - 12) * 15 * Math.PI / 180);

            s.Clouds = Clamp(50 + 60 * n1, 0, 100);
            double wetness = 0.6 * n1 + 0.4 * n2;
            s.PrecipitationProb = Clamp((wetness - 0.1) / 0.6 * 100, 0, 100);
            double precipitation = s.PrecipitationProb > 55 ? (s.PrecipitationProb - 55) / 45 * 6 * (1 + n3) : 0;
            s.Temperature = 31 - 0.4 * Math.Abs(lat) - 8 * season * Math.Sign(lat) * Math.Min(1, Math.Abs(lat) / 50)
                            + 3 * Math.Sin(2 * Math.PI * (solarHour - 9) / 24) - 3 * s.Clouds / 100 + 3 * n4;
            if (s.Temperature < 1)
                s.Snow = precipitation;
            else
                s.Rain = precipitation;
            s.Wind = 4 + 26 * Math.Pow((n5 + 1) / 2, 2) + 8 * Math.Abs(n2);
            s.WindGust = s.Wind * (1.3 + 0.5 * Math.Abs(n3));
            s.WindDirection = (Math.Atan2(n5, n4) * 180 / Math.PI + 360) % 360;
            s.Humidity = Clamp(45 + 0.4 * s.Clouds + 0.1 * s.PrecipitationProb - 0.5 * (s.Temperature - 15), 20, 100);
            s.Pressure = 1013 + 12 * n4 - 8 * wetness;
            s.Visibility = Clamp(30 - 0.2 * s.Clouds - 3 * precipitation - (s.Humidity > 95 ? 10 : 0), 0.5, 30);
            return s;
        }

        // Three travelling waves per component k, averaged to about [-1, 1].
        private static double Wave(double lat, double lon, double hours, int k)
        {
            return (Math.Sin(2.1 * lat + 1.3 * lon - 0.23 * hours + k * 1.7)
                  + Math.Sin(-1.2 * lat + 3.1 * lon - 0.31 * hours + k * 2.9)
                  + Math.Sin(4.7 * lat + 4.3 * lon - 0.47 * hours + k * 0.8)) / 2;
        }

        private static double Clamp(double value, double min, double max) => Math.Max(min, Math.Min(max, value));
    }
}
