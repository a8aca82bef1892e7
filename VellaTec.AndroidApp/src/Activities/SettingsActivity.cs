/*
 * Portrait screen whose OnCreate only runs the base setup and inflates the settings layout; unlike
 * About and Help, it records no analytics event.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// The layout holds SettingsFragment.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : ActivityBase
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_settings);
        }
    }
}
