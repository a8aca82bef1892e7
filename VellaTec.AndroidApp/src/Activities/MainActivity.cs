using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Tabs;
using Microsoft.AppCenter.Analytics;
using VellaTec.AndroidApp.Fragments;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// Home screen after sign-in: the side menu, and the week, forecast and radar pages as tabs.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : ActivityBase
    {
        private DrawerLayout drawerLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Load MainActivity");
            SetContentView(Resource.Layout.activity_main);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            FindViewById<Button>(Resource.Id.btn_menu).Click += (sender, e) => drawerLayout.OpenDrawer((int)GravityFlags.Start);

            FindViewById<TabLayout>(Resource.Id.main_tabs).TabSelected += (sender, e) => ShowPage(e.Tab.Position);
            ShowPage(0);
        }

        /// <summary>
        /// Back closes the open side menu before it leaves the app.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Each tab change builds its page anew, so it loads fresh data.
        /// </summary>
        private void ShowPage(int position)
        {
            AndroidX.Fragment.App.Fragment page = position switch
            {
                1 => new ForecastFragment(),
                2 => new RadarFragment(),
                _ => new MyWeekFragment()
            };
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.main_container, page).Commit();
        }
    }
}
