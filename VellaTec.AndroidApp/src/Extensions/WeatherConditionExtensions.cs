/*
 * Maps each weather condition to its drawable, in either a full or a notification form, and to its
 * name string. Any condition other than cloudy, rain, snow and storm takes the dry-sky resources.
 */
using Android.Widget;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Extensions
{
    public static class WeatherConditionExtensions
    {
        /// <summary>
        /// A notification gets the plain status-bar icon of the condition.
        /// </summary>
        public static int GetWeatherImageRessourceId(this WeatherCondition condition, bool forNotification)
        {
            // This switch and the string switch list the same conditions. A new condition must be
            // added to both, or its icon and name fall back to dry sky.
            return condition switch
            {
                WeatherCondition.Cloudy => forNotification ? Resource.Drawable.ic_stat_cloudy : Resource.Drawable.weather_cloudy,
                WeatherCondition.Rain => forNotification ? Resource.Drawable.ic_stat_rain : Resource.Drawable.weather_rain,
                WeatherCondition.Snow => forNotification ? Resource.Drawable.ic_stat_snow : Resource.Drawable.weather_snow,
                WeatherCondition.Storm => forNotification ? Resource.Drawable.ic_stat_storm : Resource.Drawable.weather_storm,
                _ => forNotification ? Resource.Drawable.ic_stat_drysky : Resource.Drawable.weather_drysky
            };
        }

        /// <summary>
        /// Gives the condition's localised name resource; callers still resolve it through
        /// Resources.
        /// </summary>
        public static int GetWeatherStringRessourceId(this WeatherCondition condition)
        {
            return condition switch
            {
                WeatherCondition.Cloudy => Resource.String.weather_cloudy,
                WeatherCondition.Rain => Resource.String.weather_rain,
                WeatherCondition.Snow => Resource.String.weather_snow,
                WeatherCondition.Storm => Resource.String.weather_storm,
                _ => Resource.String.weather_drysky
            };
        }

        public static void SetWeatherConditionImage(this ImageView view, WeatherCondition condition)
        {
            // Always the full icon, never the notification one.
            view.SetImageResource(condition.GetWeatherImageRessourceId(false));
        }
    }
}
