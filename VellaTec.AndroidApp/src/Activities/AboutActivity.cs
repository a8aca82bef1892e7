/*
 * Shows the About page in portrait. After the base setup it records a load event in App Center
 * analytics and then sets the about layout.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Microsoft.AppCenter.Analytics;

namespace VellaTec.AndroidApp.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class AboutActivity : ActivityBase
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Load AboutActivity");
            SetContentView(Resource.Layout.activity_about);
        }
    }
}
