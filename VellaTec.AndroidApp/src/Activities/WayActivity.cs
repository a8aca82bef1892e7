using Android.App;
using Android.Content.PM;
using Android.OS;
using Google.Android.Material.Tabs;
using Microsoft.AppCenter.Analytics;
using VellaTec.AndroidApp.Fragments;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// One ride: its details and the friends it is shared with, as tabs.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class WayActivity : ActivityBase
    {
        public int WayID { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Load WayActivity");
            SetContentView(Resource.Layout.activity_way);

            WayID = Intent.GetIntExtra(nameof(WayID), 0);
            // 1 opens the friends tab.
            var tabIndex = Intent.GetIntExtra("TabIndexToLoad", 0);
            var tabLayout = FindViewById<TabLayout>(Resource.Id.way_tabs);
            // Selected before the handler is attached, so the page is built once.
            tabLayout.GetTabAt(tabIndex).Select();
            tabLayout.TabSelected += (sender, e) => ShowPage(e.Tab.Position);
            ShowPage(tabIndex);
        }

        private void ShowPage(int position)
        {
            AndroidX.Fragment.App.Fragment page = position == 1
                ? new WaySocialFragment { WayID = WayID }
                : new WayDetailsFragment { WayID = WayID };
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.way_container, page).Commit();
        }
    }
}
