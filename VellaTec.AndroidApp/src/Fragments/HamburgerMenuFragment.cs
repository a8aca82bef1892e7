/*
 * Builds the navigation drawer. It inflates the menu layout, registers itself as the item-selected
 * listener, and then hides entries based on premium status and culture. Each tap maps the entry to
 * one Intent: either an in-app activity, or a VIEW intent on a URI. It then starts that Intent,
 * and any failure to start shows a short toast with the network-error string. LoadMenu is not
 * awaited, so the upgrade and culture-dependent entries can stay visible until the premium check
 * completes.
 */
using Android.OS;
using Android.Content;
using Android.Views;
using Microsoft.AppCenter.Analytics;
using Google.Android.Material.Navigation;
using VellaTec.Client.Application.Model;
using System;
using VellaTec.AndroidApp.Activities;
using Android.Widget;
using VellaTec.Client;

namespace VellaTec.AndroidApp.Fragments
{
    public class HamburgerMenuFragment : FragmentBase, NavigationView.IOnNavigationItemSelectedListener
    {   
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The listener is attached before LoadMenu runs, so entries respond to taps even while
            // the premium check is still pending.
            base.OnCreateView(inflater, container, savedInstanceState);
            Analytics.TrackEvent("Load HamburgerActivity");
            var menu = inflater.Inflate(Resource.Layout.hamburger_menu, container, false);
            var navigationView = menu.FindViewById<NavigationView>(Resource.Id.nav_view);
            navigationView.SetNavigationItemSelectedListener(this);
            LoadMenu(navigationView);
            return menu;            
        }

        /// <summary>
        /// LoadMenu only hides entries and never shows them again, so a hidden entry stays hidden
        /// for the life of this view.
        /// </summary>
        private async void LoadMenu(NavigationView navigationView)
        {            
            if (await VellaTecApplication.Current.IsPremiumAsync())
            {
                navigationView.Menu.FindItem(Resource.Id.menu_upgrade).SetVisible(false);
            }
            // The twitter entry stays visible only when the current culture name is fr-FR,
            // compared case-insensitively through ToLower; without a host activity it is hidden.
            if (MeltevelActivityBase?.CurrentCulture.Name.ToLower() != "fr-fr")
            {
                navigationView.Menu.FindItem(Resource.Id.twitter).SetVisible(false);
            }
        }


        /// <summary>
        /// Every call returns true, so the tapped item counts as handled. An id with no case leaves
        /// the intent null and starts nothing.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem item)
        {                       
            Intent intent = null;
            switch (item.ItemId)
            {
                case Resource.Id.menu_upgrade:
                    intent = new Intent(Activity, typeof(SubsriptionActivity));
                    break;
                case Resource.Id.menu_all_rides:
                    intent = new Intent(Activity, typeof(MyRidesActivity));
                    break;
                case Resource.Id.my_friends:
                    intent = new Intent(Activity, typeof(MyFriendsActivity));
                    break;
                // These two entries both open PublicRidesActivity and differ only in the
                // WayVisibility extra, which is passed as the enum name, for example "Friends".
                case Resource.Id.public_rides:
                    intent = new Intent(Activity, typeof(PublicRidesActivity));
                    intent.PutExtra("WayVisibility", WayVisibility.Friends.ToString());
                    break;
                case Resource.Id.my_rides:
                    intent = new Intent(Activity, typeof(PublicRidesActivity));
                    intent.PutExtra("WayVisibility", WayVisibility.Public.ToString());
                    break;
                case Resource.Id.menu_account:
                    intent = new Intent(Activity, typeof(AccountActivity));
                    break;
                case Resource.Id.menu_strava:
                    intent = new Intent(Activity, typeof(StravaConnectActivity));
                    break;
                case Resource.Id.menu_notifications:
                    // Premium users reach the notifications screen; everyone else is sent to the
                    // same subscription screen as the upgrade entry.
                    if (VellaTecApplication.Current.IsPremiumAsync().Result)
                    {
                        intent = new Intent(Activity, typeof(NotificationActivity));
                    }
                    else
                    {
                        intent = new Intent(Activity, typeof(SubsriptionActivity));
                    }
                    break;
                case Resource.Id.menu_settings:
                    intent = new Intent(Activity, typeof(SettingsActivity));
                    break;
                case Resource.Id.menu_help:
                    intent = new Intent(Activity, typeof(HelpActivity));
                    break;
                case Resource.Id.menu_about:
                    intent = new Intent(Activity, typeof(AboutActivity));
                    break;
                case Resource.Id.logout:
                    intent = new Intent(Activity, typeof(LogoutActivity));
                    break;
                case Resource.Id.rate_app:
                    // The market scheme opens the store page for this app's own package name.
                    string ratingUrl = $"market://details?id={Activity.PackageName}";
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(ratingUrl));
                    break;
                case Resource.Id.report_bug:
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://feedback.example"));
                    break;
                case Resource.Id.get_news:                    
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://www.messenger.com/t/123456789012345"));
                    break;
                case Resource.Id.twitter:
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://twitter.com/example_account"));
                    break;
            }
            // The bare catch covers any exception from StartActivity, such as no installed app
            // handling a VIEW intent, and reports it with the network-error toast.
            if (intent != null)
            {
                try
                {
                    StartActivity(intent);
                }
                catch                  
                {                   
                    Toast.MakeText(Activity, Resource.String.error_network, ToastLength.Short).Show();                    
                }
            }
            return true;
        }

    }
}
