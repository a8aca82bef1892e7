/*
 * Loads the settings screen from an XML resource, logs an analytics event and listens for theme
 * and language changes. Both handlers restart the app at MainActivity in a fresh task so the new
 * setting takes effect everywhere.
 */
using Microsoft.AppCenter.Analytics;
using Android.OS;
using VellaTec.AndroidApp.Activities;
using VellaTec.AndroidApp.Extensions;
using AndroidX.Preference;
using Android.Content;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Fragments
{
    public class SettingsFragment : PreferenceFragmentCompat
    {
        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            Analytics.TrackEvent("Load SettingsActivity");
            AddPreferencesFromResource(Resource.Xml.settings);
            FindPreference("PREFERENCE_THEME").PreferenceChange += LanguageTheme_PreferenceChange;
            FindPreference("PREFERENCE_LANGUAGE").PreferenceChange += LanguagePreference_PreferenceChange;
        }

        private void LanguageTheme_PreferenceChange(object sender, Preference.PreferenceChangeEventArgs e)
        {
            // Recreates the current activity first, then starts MainActivity with ClearTask |
            // NewTask. Those flags clear the existing task so MainActivity becomes its root.
            Activity.Recreate();
            Intent intent = new Intent(Activity, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
        }

        private void LanguagePreference_PreferenceChange(object sender, Preference.PreferenceChangeEventArgs e)
        {
            // A null or empty new language value triggers no restart.
            if (!string.IsNullOrEmpty(e.NewValue?.ToString()))
            {
                Intent intent = new Intent(Activity, typeof(MainActivity));
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);
            }
        }
    }
}
