/*
 * Turns way data into display text and icons: date with repeat days, duration, visibility string,
 * and mode icons for cards and for menus. Values the switches do not list fall back to a default:
 * private visibility, or the bike icons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Widget;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Extensions;

namespace VellaTec.AndroidApp.Extensions
{
    public static class WayExtensions
    {
        /// <summary>
        /// A way with a day label repeats: its time and weekdays, e.g. "08:30 Mo, We". Otherwise
        /// its day and time, e.g. "Mon, 3 Mar, 08:30".
        /// </summary>
        public static string DisplayWayDate(this DateTime date, Context context, bool dayLabel, List<int> recurrenceDays, CultureInfo culture)
        {
            // "t" is the culture's short time pattern.
            var time = date.ToString("t", culture);
            if (dayLabel)
                return string.Format(context.Resources.GetString(Resource.String.way_date_recurrent), time, string.Join(", ", culture.GetDayNames(recurrenceDays)));

            return $"{date.ToDateStringLocal(culture)}, {time}";
        }

        /// <summary>
        /// E.g. 5400 s gives "1 h 30 min".
        /// </summary>
        public static string DisplayWayDuration(this TimeSpan duration, Context context)
        {
            // TotalHours is truncated and includes whole days, so 26 h 15 min gives 26 and 15.
            // Minutes is the remainder, from 0 to 59.
            var hours = (int)duration.TotalHours;
            // Under one hour only minutes show, e.g. 45 min. Seconds are always dropped, so 30 s
            // shows as 0 minutes.
            if (hours > 0)
                return string.Format(context.Resources.GetString(Resource.String.way_duration_hours), hours, duration.Minutes);

            return string.Format(context.Resources.GetString(Resource.String.way_duration_minutes), duration.Minutes);
        }

        public static int GetWayVisibilityResourceStringId(this WayVisibility visibility)
        {
            // Any value other than Friends and Public reads as private.
            return visibility switch
            {
                WayVisibility.Friends => Resource.String.way_visibility_friends,
                WayVisibility.Public => Resource.String.way_visibility_public,
                _ => Resource.String.way_visibility_private
            };
        }

        /// <summary>
        /// The large mode icons of the ride cards; the forecast card shows a place pin.
        /// </summary>
        public static void SetWayModeImage(this ImageView view, WayMode mode)
        {
            // Car, Golf and Forecast use the same drawables as the menu set below. Any mode not
            // listed gets the bike icon.
            view.SetImageResource(mode switch
            {
                WayMode.Walking => Resource.Drawable.icon_walk,
                WayMode.MotorCycle => Resource.Drawable.icon_rideMotorCycle,
                WayMode.KickScooter => Resource.Drawable.icon_rideScooter,
                WayMode.Car => Resource.Drawable.baseline_directions_car_24,
                WayMode.Golf => Resource.Drawable.icon_golf,
                WayMode.Forecast => Resource.Drawable.baseline_location_on_24,
                _ => Resource.Drawable.icon_rideBike
            });
        }

        /// <summary>
        /// The small icons of the mode menus.
        /// </summary>
        public static void SetWayModeMenuImage(this ImageView view, WayMode mode)
        {
            // The menu counterpart of SetWayModeImage. A mode added to the enum should be added to
            // both switches, or it shows a bike.
            view.SetImageResource(mode switch
            {
                WayMode.Walking => Resource.Drawable.baseline_directions_walk_24,
                WayMode.MotorCycle => Resource.Drawable.baseline_motorcycle_24,
                WayMode.KickScooter => Resource.Drawable.baseline_kick_scooter_24,
                WayMode.Car => Resource.Drawable.baseline_directions_car_24,
                WayMode.Golf => Resource.Drawable.icon_golf,
                WayMode.Forecast => Resource.Drawable.baseline_location_on_24,
                _ => Resource.Drawable.baseline_pedal_bike_24
            });
        }
    }
}
