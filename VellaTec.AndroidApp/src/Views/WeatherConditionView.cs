/*
 * Fills an inflated weather layout with a way's name, mode, date and forecast values, as an
 * extension method on the root view. One call walks the layout from top to bottom: the share
 * banner, condition image, date, way name, condition and warning text, then each measurement with
 * its unit label. Views looked up with a null check can be absent from the layout, while the rest
 * are used without one. With hideDatas set, the layout stays in place but the condition image
 * shows the default condition and the values read "--", and the private GetBitmap helper draws a
 * rotated wind arrow for visible data.
 */
using System;
using System.Globalization;

using Android.Content;
using Android.Content.Res;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;

using VellaTec.AndroidApp.Extensions;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Extensions;
using Resource = VellaTec.AndroidApp.Resource;
using AndroidX.AppCompat.Content.Res;

namespace VellaTec.AndroidApp.Views
{
    /// <summary>
    /// Weather condition view.
    /// </summary>
    public static class WeatherConditionView
    {
        /// <summary>
        /// Builds the weather condition view.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="wayName">Way name.</param>
        /// <param name="wayMode">Way mode.</param>
        /// <param name="occurrenceDate">Occurrence date.</param>
        /// <param name="weather">Weather.</param>
        /// <param name="displayAlwaysConditionDescription">If set to <c>true</c> display always condition description.</param>
        /// <param name="hideDatas">If set to <c>true</c> hide datas.</param>
        /// <param name="shareBy">Share by</param>
        public static void BuildWeatherConditionView(this View view, Context context, string wayName, WayMode wayMode, DateTimeOffset occurrenceDate, Weather weather, Units units, CultureInfo culture, bool displayAlwaysConditionDescription, bool hideDatas = false, string shareBy = null, bool fromPoppup = false)
        {
            // All strings below come from resources in the app's chosen language, fetched once for
            // the whole call.
            var ressource = MeltevelApp.CurrentContext.ApplicationContext.SetLanguageResources();

            // Optional banner above the card: a warning when data is hidden, a "shared by" line
            // when shareBy is given, and gone otherwise.
            var shareHasBy = view.FindViewById<TextView>(Resource.Id.advert_has_share_by);
            // Stays DrySky when data is hidden, so the condition image does not show the real
            // weather.
            WeatherCondition weatherCondition = WeatherCondition.DrySky;
            if (hideDatas)
            {
                // Warning message
                if (shareHasBy != null)
                {

                    shareHasBy.Visibility = ViewStates.Visible;
                    shareHasBy.Text = ressource.GetString(Resource.String.hidden_weather_datas_descripion);
                    // A tinted background with bold text sets the hidden-data warning apart from
                    // the italic "shared by" style below.
                    shareHasBy.SetBackgroundColor(Android.Graphics.Color.ParseColor("#55FF0000"));
                    shareHasBy.SetTypeface(shareHasBy.Typeface, TypefaceStyle.Bold);

                }
            }
            else if (!string.IsNullOrEmpty(shareBy))
            {
                // A share banner still shows real data, so the real condition is used here as in
                // the plain case below.
                weatherCondition = weather.Condition;
                if (shareHasBy != null)
                {
                    shareHasBy.Visibility = ViewStates.Visible;
                    shareHasBy.Text = ressource.GetString(Resource.String.advert_has_share)  + " " +  shareBy;
                    shareHasBy.SetBackgroundColor(Android.Graphics.Color.Transparent);
                    shareHasBy.SetTypeface(shareHasBy.Typeface, TypefaceStyle.Italic);
                }
            }
            else
            {
                weatherCondition = weather.Condition;
                if (shareHasBy != null)
                {
                    shareHasBy.Visibility = ViewStates.Gone;
                }
            }
            // Condition image
            var conditionImageView = view.FindViewById<ImageView>(Resource.Id.weather_condition_img);
            // The image view is assumed present, and it is made visible each time because the same
            // view may be refilled after being hidden.
            conditionImageView.Visibility = ViewStates.Visible;
            conditionImageView.SetWeatherConditionImage(weatherCondition);

            // Occurence date
            var occurrenceDateTextView = view.FindViewById<TextView>(Resource.Id.weather_condition_occurence_date);
            // Date text is formatted in the culture passed in, not the device culture.
            occurrenceDateTextView.SetText(occurrenceDate.ToDateTimeStringLocal(culture), TextView.BufferType.Editable);

            // Way mode
            var wayModeImageView = view.FindViewById<ImageView>(Resource.Id.weather_condition_ride_mode_img);
            if (wayModeImageView != null)
            {
                wayModeImageView.SetWayModeImage(wayMode);
            }

            // Wayname
            var wayNameTextView = view.FindViewById<TextView>(Resource.Id.weather_condition_ride_name);
            // An empty way name hides the name and the mode icon, so the mode icon shows only
            // beside a name.
            if (!string.IsNullOrEmpty(wayName))
            {

                wayNameTextView.Visibility = ViewStates.Visible;
                wayNameTextView.Text = wayName;
            }
            else
            {
                wayNameTextView.Visibility = ViewStates.Gone;
                if (wayModeImageView != null)
                {
                    wayModeImageView.Visibility = ViewStates.Gone;
                }
            }
            var warningWeatherImgView = view.FindViewById<ImageView>(Resource.Id.warning_weather_condition_img);


            // Without a warning image, or at night, the condition text is always shown, since it
            // is then the only place to show warning or night state.
            if (warningWeatherImgView == null || weather.Night)
            {
                displayAlwaysConditionDescription = true;
            }
            // Condition and Warning
            var conditionTextView = view.FindViewById<TextView>(Resource.Id.weather_condition_text);

            // Taken from weather.Condition, not from weatherCondition, but with data hidden this
            // string is not shown.
            var condition =  ressource.GetString(weather.Condition.GetWeatherStringRessourceId());
            // && binds tighter than ||, so this is hideDatas or (no warning and the description is
            // not forced); when the warning image is missing, the description is forced, so this
            // branch is reached only with data hidden.
            if (hideDatas || weather.Warning == WeatherWarningType.None && !displayAlwaysConditionDescription)
            {
                // A layout with a warning image hides both views; one without it shows the
                // hidden-data message in the condition text instead.
                if (warningWeatherImgView != null)
                {
                    warningWeatherImgView.Visibility = ViewStates.Gone;
                    conditionTextView.Visibility = ViewStates.Gone;
                }
                else if (hideDatas)
                {
                    conditionTextView.Visibility = ViewStates.Visible;
                    conditionTextView.Text = ressource.GetString(Resource.String.yeswaybike_weather_datas_hidden);
                }
            }
            else
            {
                // The warning icon shows only for a real warning, while the condition text below
                // is always made visible.
                if (weather.Warning == WeatherWarningType.None)
                {
                    if (warningWeatherImgView != null)
                    {
                        warningWeatherImgView.Visibility = ViewStates.Gone;
                    }
                }
                else if (warningWeatherImgView != null)
                {
                    warningWeatherImgView.Visibility = ViewStates.Visible;
                }
                conditionTextView.Visibility = ViewStates.Visible;

                // BrokenCloud shows the plain condition like None; the other warning types replace
                // it with an advice string.
                switch (weather.Warning)
                {
                    case WeatherWarningType.None:
                    case WeatherWarningType.BrokenCloud:
                        conditionTextView.Text = condition;
                        break;
                    case WeatherWarningType.Cloudy:
                        var cannotBike = ressource.GetString(Resource.String.weather_warninig_couldnt_cycling);
                        conditionTextView.Text = cannotBike;
                        break;
                    case WeatherWarningType.Precipitation:
                        var precipitationWarning = ressource.GetString(Resource.String.weather_warninig_disadvantageous);
                        conditionTextView.Text = precipitationWarning;
                        break;
                    case WeatherWarningType.Extreme:
                        var extremeWarning = ressource.GetString(Resource.String.weather_warninig_risky_cycling);
                        conditionTextView.Text = extremeWarning;
                        break;
                }
                // Night appends a suffix to whatever the switch set, for example "<condition>
                // (<night text>)".
                if (weather.Night)
                {
                    conditionTextView.Text = conditionTextView.Text + " (" + ressource.GetString(Resource.String.weather_conditon_night) + ")";
                }
            }

            // Temperature
            var temperatureUnitImg = view.FindViewById<ImageView>(Resource.Id.weather_temperature_img);
            temperatureUnitImg.SetImageResource(Resource.Drawable.thermom);
            var temperatureUnitImgUnit = view.FindViewById<ImageView>(Resource.Id.weather_temperature_img_unit);
            var temperatureTextView = view.FindViewById<TextView>(Resource.Id.weather_temperature);
            // Both branches show the number as it is, truncated by the cast; only the unit icon
            // changes, so no conversion is done here.
            if (units.TemperatureUnit == TemperatureUnit.Fahrenheit)
            {
                temperatureTextView.Text = hideDatas ? "--" : $"{(int)weather.Temperature}";
                temperatureUnitImgUnit.SetImageResource(Resource.Drawable.us);
            }
            else
            {
                temperatureTextView.Text = hideDatas ? "--" : $"{(int)weather.Temperature}";
                temperatureUnitImgUnit.SetImageResource(Resource.Drawable.celsius);
            }

            // Clouds
            var cloudsImgView = view.FindViewById<ImageView>(Resource.Id.weather_clouds_img);
            cloudsImgView.Visibility = ViewStates.Visible;
            // Hidden data keeps the percent sign, so the field reads "-- %".
            view.FindViewById<TextView>(Resource.Id.weather_clouds).Text = hideDatas ? "-- %" : $"{(int)weather.Clouds} %";

            // Wind
            var windImgView = view.FindViewById<ImageView>(Resource.Id.weather_wind_img);
            windImgView.Visibility = ViewStates.Visible;
            if (!hideDatas)
            {
                // The arrow icon is drawn 25 pixels square and turned by the wind direction; with
                // data hidden a fixed wind icon is used instead.
                var image = GetBitmap(context, Resource.Drawable.ic_round_navigation_24, 25, weather.GetWindDirection());
                if (image != null)
                {
                    windImgView.SetImageBitmap(image);
                }
            }
            else
            {
                windImgView.SetImageResource(Resource.Drawable.windicon);
            }
            var windTextView = view.FindViewById<TextView>(Resource.Id.weather_wind);
            // Gusts are shown only when higher than the mean wind, as a range; for example Wind
            // 12.4 and WindGust 20.9 give "12 - 20".
            if (weather.WindGust > 0 && weather.WindGust > weather.Wind)
            {
                windTextView.Text = hideDatas ? "--" : $"{(int)weather.Wind} - {(int)weather.WindGust}";
            }
            else
            {
                windTextView.Text = hideDatas ? "--" : $"{(int)weather.Wind}";
            }
            // The popup omits the unit; the label follows the distance unit, and is appended even
            // to "--".
            if (!fromPoppup)
            {
                if (units.DistanceUnit == DistanceUnit.Kilometers)
                {
                    windTextView.Text += " km/h";
                }
                else
                {
                    windTextView.Text += " m/h";
                }
            }


            // Preciptitation probality
            var precipitationProbImgView = view.FindViewById<ImageView>(Resource.Id.weather_precipitation_probality_img);
            precipitationProbImgView.Visibility = ViewStates.Visible;
            // The leading space is part of the shown text, for example " 40 %".
            view.FindViewById<TextView>(Resource.Id.weather_precipitation_probality).Text = hideDatas ? "-- %" : $" {(int)weather.PrecipitationProb} %";

            // Humidity
            var humidityImgView = view.FindViewById<ImageView>(Resource.Id.weather_humidity_img);
            var weatherHumidityView = view.FindViewById<TextView>(Resource.Id.weather_humidity);

            // Humidity, UV index, visibility, rain, snow and pressure are each filled only when
            // both their image and their text view are in the layout.
            if (humidityImgView != null && weatherHumidityView != null)
            {

                humidityImgView.Visibility = ViewStates.Visible;
                weatherHumidityView.Text = hideDatas ? "-- %" : $" {(int)weather.Humidity} %";
            }


            // UV index
            var imgUVIndex = view.FindViewById<ImageView>(Resource.Id.weather_uv_index_img);
            var weatherUvIndexView = view.FindViewById<TextView>(Resource.Id.weather_uv_index);

            if (imgUVIndex != null && weatherUvIndexView != null)
            {

                imgUVIndex.Visibility = ViewStates.Visible;
                // The index is shown against a fixed maximum of 16, for example " 7 / 16".
                weatherUvIndexView.Text = hideDatas ? "--" : $" {weather.UVIndex} / 16";
            }
            
            // Visibility
            var imgVisibility = view.FindViewById<ImageView>(Resource.Id.weather_visibility_img);
            var visibilityView = view.FindViewById<TextView>(Resource.Id.weather_visibility);

            if (imgVisibility != null && visibilityView != null)
            {

                imgVisibility.Visibility = ViewStates.Visible;
                // The value is shown without rounding or conversion, and the unit suffix follows
                // the distance unit.
                visibilityView.Text = hideDatas ? "--" : $" {weather.Visibility}";
                if (units.DistanceUnit == DistanceUnit.Kilometers)
                {
                    visibilityView.Text += " km";
                }
                else
                {
                    visibilityView.Text += " m";
                }
            }

            // Rain
            var imgRain = view.FindViewById<ImageView>(Resource.Id.weather_rain_img);
            var rainView = view.FindViewById<TextView>(Resource.Id.weather_rain);

            if (imgRain != null && rainView != null)
            {

                // Rain shows only without snow; when both are above zero, only the snow row below
                // is shown.
                if (weather.Rain > 0 && weather.Snow == 0)
                {
                    imgRain.Visibility = ViewStates.Visible;
                    rainView.Visibility = ViewStates.Visible;
                    // Rounded to two decimals, so 0.456 shows as " 0.46"; Math.Round rounds exact
                    // halves to the even digit.
                    rainView.Text = hideDatas ? "--" : $" {(Math.Round(weather.Rain, 2))}";
                    if (units.DistanceUnit == DistanceUnit.Kilometers)
                    {
                        rainView.Text += " mm";
                    }
                    else
                    {
                        rainView.Text += " in";
                    }
                }
                else
                {
                    imgRain.Visibility = ViewStates.Gone;
                    rainView.Visibility = ViewStates.Gone;

                }
            }
            // Snow
            var imgSnow = view.FindViewById<ImageView>(Resource.Id.weather_snow_img);
            var snowView = view.FindViewById<TextView>(Resource.Id.weather_snow);

            if (imgSnow != null && snowView != null)
            {

                // Snow is shown whenever it is above zero, independent of rain.
                if (weather.Snow > 0)
                {
                    imgSnow.Visibility = ViewStates.Visible;
                    snowView.Visibility = ViewStates.Visible;
                    snowView.Text = hideDatas ? "--" : $" {Math.Round(weather.Snow, 2)}";
                    if (units.DistanceUnit == DistanceUnit.Kilometers)
                    {
                        snowView.Text += " mm";
                    }
                    else
                    {
                        snowView.Text += " in" ;
                    }               }
                else
                {
                    imgSnow.Visibility = ViewStates.Gone;
                    snowView.Visibility = ViewStates.Gone;

                }
            }

            // Pressure
            var imgPressure = view.FindViewById<ImageView>(Resource.Id.weather_pressure_img);
            var pressureView = view.FindViewById<TextView>(Resource.Id.weather_pressure);

            if (imgPressure != null && pressureView != null)
            {

                imgPressure.Visibility = ViewStates.Visible;
                // Rounded to two decimals; the unit suffix below is chosen by the distance unit
                // and, as for wind, left out in the popup.
                pressureView.Text = hideDatas ? "--" : $" {Math.Round(weather.Pressure,2)}";
                if (!fromPoppup) { 

                if (units.DistanceUnit == DistanceUnit.Kilometers)
                {
                    pressureView.Text += " MB";
                }
                else
                {
                    pressureView.Text += " IN";
                }
                }
            }
        }

        /// <summary>
        /// Renders a vector or bitmap drawable into a square bitmap and returns a rotated copy of
        /// it.
        /// </summary>
        private static Bitmap GetBitmap(Context context, int resourceId, int size, float rotate)
        {
            
            Drawable drawable = AppCompatResources.GetDrawable(context, resourceId);

            // The drawable is drawn into a new size by size ARGB bitmap, so vector drawables
            // become pixels before rotation.
            Bitmap sourceBitmap = Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);

            Canvas canvas = new Canvas(sourceBitmap);

            // Bounds fill the whole bitmap, so the drawable is scaled to size by size pixels.
            drawable.SetBounds(0, 0, size, size);
            drawable.Draw(canvas);

            Matrix matrix = new Matrix();
            // rotate is in degrees, clockwise, around the point (100, 100).
            matrix.PostRotate(rotate, 100, 100); //this is what makes it rotate.

            // The returned bitmap is sized to the bounds of the rotated square, so a 45 degree
            // turn of a 25 pixel square gives roughly 35 pixels per side; true enables filtering
            // for smoother edges.
            return Bitmap.CreateBitmap(sourceBitmap, 0, 0, sourceBitmap.Width, sourceBitmap.Height, matrix, true);
        }
    }
}
