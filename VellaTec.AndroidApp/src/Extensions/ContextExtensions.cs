using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using VellaTec.AndroidApp.Activities;
using VellaTec.Client.Application.Model;
using Xamarin.Essentials;

namespace VellaTec.AndroidApp.Extensions
{
    /// <summary>
    /// Theme and language come from the settings screen, whose values Xamarin.Essentials reads
    /// from the same default preferences.
    /// </summary>
    public static class ContextExtensions
    {
        const string PREFERENCE_THEME = "PREFERENCE_THEME";
        const string PREFERENCE_LANGUAGE = "PREFERENCE_LANGUAGE";

        public static void SetTheme(this Context context)
        {
            context.SetTheme(context.IsDarkTheme() ? Resource.Style.DarkTheme : Resource.Style.GreenTheme);
        }

        public static bool IsDarkTheme(this Context context)
        {
            return Preferences.Get(PREFERENCE_THEME, "Green") == "Dark";
        }

        /// <summary>
        /// Built from the application context, never from the context's own Resources, which an
        /// activity routes back here. An empty language keeps the device's one.
        /// </summary>
        public static Context SetLanguageContext(this Context context)
        {
            var applicationContext = context.ApplicationContext;
            var language = Preferences.Get(PREFERENCE_LANGUAGE, string.Empty);
            if (string.IsNullOrEmpty(language))
                return applicationContext;

            var configuration = new Configuration(applicationContext.Resources.Configuration);
            configuration.SetLocale(Java.Util.Locale.ForLanguageTag(language));
            return applicationContext.CreateConfigurationContext(configuration);
        }

        public static Resources SetLanguageResources(this Context context)
        {
            return context.SetLanguageContext().Resources;
        }

        public static CultureInfo GetCurrentCulture(this Resources resources)
        {
            return new CultureInfo(resources.Configuration.Locale.ToLanguageTag());
        }

        /// <summary>
        /// Diagonal of the screen in inches.
        /// </summary>
        public static double GetScreenInches(this Activity activity)
        {
            var metrics = activity.Resources.DisplayMetrics;
            return Math.Sqrt(Math.Pow(metrics.WidthPixels / metrics.Xdpi, 2) + Math.Pow(metrics.HeightPixels / metrics.Ydpi, 2));
        }

        public static void OpenUrl(this Context context, string url)
        {
            context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
        }

        /// <summary>
        /// Opens the creation screen of the way's type, filled from the way. A walking way's points
        /// are its circle centre and radius point.
        /// </summary>
        public static void DuplicateRide(this Context context, WayDetails way)
        {
            var points = GeoCoordinate.DecodePoints(way.EncodedPoints);
            if (way.Type == WayType.Walking)
            {
                var intent = new Intent(context, typeof(CreateWalkingActivity));
                intent.PutExtra("WalkingPoints", points);
                intent.PutExtra("WayDuration", TimeSpan.FromSeconds(way.Duration).ToString());
                intent.PutExtra("WayMode", way.Mode.ToString());
                context.StartActivity(intent);
            }
            else
            {
                // Equal neighbours give NaN in Distance, and count for nothing.
                var distance = points.Zip(points.Skip(1), (a, b) => a.Distance(b)).Where(d => !double.IsNaN(d)).Sum();
                context.StartActivity(new Intent(context, typeof(CreateDirectionActivity))
                    .PutDirectionExtras(way.Name, way.Mode, way.EncodedPoints, distance, TimeSpan.FromSeconds(way.Duration)));
            }
        }
    }
}
