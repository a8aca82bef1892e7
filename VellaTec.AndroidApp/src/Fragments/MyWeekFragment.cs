/*
 * Shows the user's occurrences for the week that have weather data, in a list that can be filtered
 * by way and by weather alert from a side drawer, with a floating add menu for creating new
 * entries. OnCreateView wires the views and handlers, restores the saved weather view mode and the
 * saved filter, then calls LoadWeek. LoadWeek fetches occurrences, rebuilds both filter spinners
 * from the response and the current filter, applies the filter, and switches help text, drawer
 * lock and pull-to-refresh depending on whether anything remains. Closing the drawer saves the
 * spinner selections into the nested MyWeekFilter, which persists itself through the storage
 * service, and then reloads.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Preference;
using Google.Android.Material.FloatingActionButton;
using VellaTec.AndroidApp.Activities;
using VellaTec.AndroidApp.Adapters;
using VellaTec.Client;
using VellaTec.Client.Application;
using VellaTec.Client.Application.Model;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace VellaTec.AndroidApp.Fragments
{
    public class MyWeekFragment : FragmentBase
    {
        /// <summary>
        /// Overview or Detail mode handed to the list adapter and stored by name under
        /// PREFERENCE_WEATHER_VIEW.
        /// </summary>
        private WeatherViewType weatherViewType;
        /// <summary>
        /// True while the add sub-buttons are shown; CloseAddMenu reads it before clearing it to
        /// decide whether the help layout comes back.
        /// </summary>
        private bool addMenuOpened;
        private RelativeLayout helpLayout;
        private AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout swipeRefreshLayout;
        private ListView myWays;
        private TextView addText;
        private FloatingActionButton moreDetailsButton;
        private FloatingActionButton addDirectionButton;
        private TextView addDirectionText;
        private FloatingActionButton addWalkingButton;
        private TextView addWalkingText;
        private FloatingActionButton addStravaButton;
        private TextView addStravaText;
        private DrawerLayout filterDrawer;
        private RelativeLayout layoutButtons;
        /// <summary>
        /// Loaded once in OnCreateView; LoadWeek reads its WayIds and Alerts both to pre-check
        /// spinner entries and to filter the list.
        /// </summary>
        private MyWeekFilter filter;
        private Spinner spinnerWays;
        private Spinner spinnerAlerts;
        /// <summary>
        /// Read once when the view is created, then passed to the list adapter and to the Strava
        /// import picker.
        /// </summary>
        private bool isPremium;

        public MyWeekFragment()
        {
        }

        /// <summary>
        /// Order matters here: the filter and isPremium are set before LoadWeek because LoadWeek
        /// reads both, and moreDetailsButton is assigned before RefreshMoreDetailsButton because
        /// that method sets its image.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            Analytics.TrackEvent("Load MyWeekActivity");

            View view = inflater.Inflate(VellaTec.AndroidApp.Resource.Layout.fragment_my_week, container, false);

            this.helpLayout = view.FindViewById<RelativeLayout>(VellaTec.AndroidApp.Resource.Id.help_layout);

            view.FindViewById<Button>(VellaTec.AndroidApp.Resource.Id.view_help_button).Click += (object sender, EventArgs args) =>
            {
                Intent viewHelpIntent = new Intent(Android.App.Application.Context, typeof(HelpActivity));
                this.StartActivity(viewHelpIntent);
            };

            FloatingActionButton addButton = view.FindViewById<FloatingActionButton>(VellaTec.AndroidApp.Resource.Id.add_button);
            addButton.Alpha = 0.65f;
            addButton.Click += this.AddButton_Click;

            this.layoutButtons = view.FindViewById<RelativeLayout>(Resource.Id.layout_buttons);
            this.filterDrawer = view.FindViewById<DrawerLayout>(Resource.Id.filter_drawer);
            filterDrawer.DrawerOpened += this.FilterDrawer_DrawerOpened;
            filterDrawer.DrawerClosed += this.FilterDrawer_DrawerClosed;

            view.FindViewById<ImageView>(Resource.Id.btn_remove_filters).Click += RemoveFiltersButton_Click;
            this.spinnerWays = view.FindViewById<Spinner>(Resource.Id.spinner_ways);
            this.spinnerAlerts = view.FindViewById<Spinner>(Resource.Id.spinner_alerts);

            this.filter = MyWeekFilter.New();

            this.addText = view.FindViewById<TextView>(VellaTec.AndroidApp.Resource.Id.add_text);
            this.addText.Alpha = 0.9f;

            // The stored value is the enum name written by MoreDetailsButton_Click. With no stored
            // value the field keeps its current value; a name that does not parse makes TryParse
            // set it to the enum's default.
            string weatherViewTypeStr = Preferences.Get("PREFERENCE_WEATHER_VIEW", string.Empty);
            if (!string.IsNullOrEmpty(weatherViewTypeStr))
            {
                Enum.TryParse(weatherViewTypeStr, out weatherViewType);
            }

            this.moreDetailsButton = view.FindViewById<FloatingActionButton>(VellaTec.AndroidApp.Resource.Id.button_more_details);
            this.moreDetailsButton.Click += this.MoreDetailsButton_Click;

            this.moreDetailsButton.Alpha = 0.75f;

            this.RefreshMoreDetailsButton();

            this.addDirectionButton = view.FindViewById<FloatingActionButton>(VellaTec.AndroidApp.Resource.Id.add_direction_button);
            this.addDirectionText = view.FindViewById<TextView>(VellaTec.AndroidApp.Resource.Id.add_direction_text);
            this.addDirectionButton.Click += this.AddDirectionButton_Click;
            this.addDirectionButton.Alpha = 0.75f;
            this.addDirectionText.Alpha = 0.9f;

            this.addWalkingButton = view.FindViewById<FloatingActionButton>(VellaTec.AndroidApp.Resource.Id.add_walking_button);
            this.addWalkingText = view.FindViewById<TextView>(VellaTec.AndroidApp.Resource.Id.add_walking_text);
            this.addWalkingButton.Click += this.AddWalkingButton_Click;
            this.addWalkingButton.Alpha = 0.75f;
            this.addWalkingText.Alpha = 0.9f;

            this.addStravaButton = view.FindViewById<FloatingActionButton>(VellaTec.AndroidApp.Resource.Id.add_strava_button);
            this.addStravaText = view.FindViewById<TextView>(VellaTec.AndroidApp.Resource.Id.add_strava_text);
            this.addStravaButton.Click += this.AddStravaButton_Click;
            this.addStravaButton.Alpha = 0.75f;
            this.addStravaText.Alpha = 0.9f;

            this.swipeRefreshLayout = view.FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(VellaTec.AndroidApp.Resource.Id.swipe_refresh_layout);
            this.swipeRefreshLayout.Refresh += this.SwipeRefreshLayout_Refresh;

            this.myWays = view.FindViewById<ListView>(VellaTec.AndroidApp.Resource.Id.my_ways);
            this.myWays.ItemClick += this.MyWays_ItemClick;

            // Waits synchronously for the premium check so the flag is ready before the first load
            // builds the list adapter.
            this.isPremium = VellaTecApplication.Current.IsPremiumAsync().Result;

            this.LoadWeek();

            return view;
        }

        /// <summary>
        /// Collapses the add menu each time the fragment resumes, for example after returning from
        /// an activity started from that menu.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            this.CloseAddMenu();
        }

        /// <summary>
        /// e.Position indexes the adapter that LoadWeek built from the filtered list. Hidden
        /// occurrences open the subscription screen instead of the occurrence details.
        /// </summary>
        private void MyWays_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            WayOccurrenceSummary occurrence = ((WayOccurrenceSummaryAdapter)this.myWays.Adapter).GetItem(e.Position);

            if (!occurrence.IsHidden)
            {
                Intent occurrenceIntent = new Intent(Android.App.Application.Context, typeof(OccurrenceActivity));
                
                // The occurrence screen receives both OccurrenceID and PartitionID as extras.
                occurrenceIntent.PutExtra("OccurrenceID", occurrence.OccurrenceID);
                occurrenceIntent.PutExtra("PartitionID", occurrence.PartitionID);

                this.StartActivity(occurrenceIntent);
            }
            else
            {
                Intent subscriptionIntent = new Intent(Android.App.Application.Context, typeof(SubsriptionActivity));
                this.StartActivity(subscriptionIntent);
            }
        }

        /// <summary>
        /// The hint text is hidden on any tap and only shown again when LoadWeek finds nothing to
        /// list; the tap then toggles the menu.
        /// </summary>
        private void AddButton_Click(object sender, EventArgs e)
        {
            this.addText.Visibility = ViewStates.Gone;

            if (this.addMenuOpened == false)
            {
                this.OpenAddMenu();
            }
            else
            {
                this.CloseAddMenu();
            }
        }

        /// <summary>
        /// Shows the three add options with their labels and hides the details toggle and, if
        /// visible, the help layout.
        /// </summary>
        private void OpenAddMenu()
        {
            this.addMenuOpened = true;

            this.addDirectionButton.Visibility = ViewStates.Visible;
            this.addDirectionText.Visibility = ViewStates.Visible;
            this.addWalkingButton.Visibility = ViewStates.Visible;
            this.addWalkingText.Visibility = ViewStates.Visible;
            this.addStravaButton.Visibility = ViewStates.Visible;
            this.addStravaText.Visibility = ViewStates.Visible;
            this.moreDetailsButton.Visibility = ViewStates.Gone;

            if (this.helpLayout.Visibility == ViewStates.Visible)
            {
                this.helpLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The help layout returns only when an open menu is closed over an empty list; in every
        /// other case, including a call when the menu was already closed, the details toggle is
        /// made visible. The null checks guard only the views named in the condition.
        /// </summary>
        private void CloseAddMenu()
        {
            if (this.addMenuOpened == true && this.myWays != null && this.myWays.Count == 0 && this.helpLayout != null && this.moreDetailsButton != null)
            {
                this.helpLayout.Visibility = ViewStates.Visible;
                this.moreDetailsButton.Visibility = ViewStates.Gone;
            }
            else
            {
                if (this.moreDetailsButton != null)
                {
                    this.moreDetailsButton.Visibility = ViewStates.Visible;
                }
            }

            // Cleared after the check above because that check reads the old value.
            this.addMenuOpened = false;

            this.addDirectionButton.Visibility = ViewStates.Gone;
            this.addDirectionText.Visibility = ViewStates.Gone;
            this.addWalkingButton.Visibility = ViewStates.Gone;
            this.addWalkingText.Visibility = ViewStates.Gone;
            this.addStravaButton.Visibility = ViewStates.Gone;
            this.addStravaText.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Any mode other than Overview becomes Overview. The list is reloaded because the adapter
        /// takes the mode when it is constructed.
        /// </summary>
        private void MoreDetailsButton_Click(object sender, EventArgs e)
        {
            if (weatherViewType == WeatherViewType.Overview)
            {
                weatherViewType = WeatherViewType.Detail;
            }
            else
            {
                weatherViewType = WeatherViewType.Overview;
            }

            Preferences.Set("PREFERENCE_WEATHER_VIEW", weatherViewType.ToString());

            this.RefreshMoreDetailsButton();
            this.LoadWeek();
        }

        /// <summary>
        /// The icon shows the action on offer: more details while in Overview, hide details
        /// otherwise.
        /// </summary>
        private void RefreshMoreDetailsButton()
        {
            if (weatherViewType == WeatherViewType.Overview)
            {
                this.moreDetailsButton.SetImageResource(VellaTec.AndroidApp.Resource.Drawable.ic_more_details);
            }
            else
            {
                this.moreDetailsButton.SetImageResource(VellaTec.AndroidApp.Resource.Drawable.ic_hide_details);
            }
        }

        /// <summary>
        /// Each add handler closes the menu before leaving, so it is collapsed when the user
        /// returns.
        /// </summary>
        private void AddDirectionButton_Click(object sender, EventArgs e)
        {
            this.CloseAddMenu();
            var intent = new Intent(this.Activity, typeof(SetDirectionFromMapActivity));
            this.StartActivity(intent);
        }

        private void AddWalkingButton_Click(object sender, EventArgs e)
        {
            this.CloseAddMenu();
            var intent = new Intent(this.Activity, typeof(SetWalkingActivity));
            this.StartActivity(intent);
        }

        private void AddStravaButton_Click(object sender, EventArgs e)
        {
            this.CloseAddMenu();
            // The picker dialog receives the premium flag and is shown through the activity's
            // SupportFragmentManager under the picker's TAG.
            StravaImportPickerFragment stravaImportPickerFragment = new StravaImportPickerFragment(isPremium);
            stravaImportPickerFragment.Show(this.Activity.SupportFragmentManager, StravaImportPickerFragment.TAG);
        }

        /// <summary>
        /// LoadWeek ends by clearing Refreshing, which stops the pull-to-refresh spinner.
        /// </summary>
        private void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            this.LoadWeek();
        }

        /// <summary>
        /// While the drawer is open the list is disabled and the floating buttons are hidden.
        /// DrawerClosed restores the list and buttons; help visibility is then decided again by
        /// LoadWeek.
        /// </summary>
        private void FilterDrawer_DrawerOpened(object sender, DrawerLayout.DrawerOpenedEventArgs e)
        {
            this.helpLayout.Visibility = ViewStates.Gone;
            this.myWays.Enabled = false;
            this.layoutButtons.Visibility = ViewStates.Gone;
        }

        private async void FilterDrawer_DrawerClosed(object sender, DrawerLayout.DrawerClosedEventArgs e)
        {
            this.myWays.Enabled = true;
            this.layoutButtons.Visibility = ViewStates.Visible;

            // Only checked items become filter values. Alert IDs map back to WeatherWarningType
            // because the alert entries were built from those enum values cast to int. Until a
            // load has built the spinners, the saved filter stays as it is.
            var wayFilters = ((EntityFilterAdapter)this.spinnerWays.Adapter)?.Items.Where(i => i.Checked).Select(i => i.ID).ToList() ?? this.filter.WayIds;

            var alertFilters = ((EntityFilterAdapter)this.spinnerAlerts.Adapter)?.Items.Where(i => i.Checked).Select(i => (WeatherWarningType)i.ID).ToList() ?? this.filter.Alerts;

            // Save replaces the filter's lists and persists them before the reload, so LoadWeek
            // pre-checks the values just saved.
            await this.filter.Save(wayFilters, alertFilters);

            this.LoadWeek();
        }

        private async void RemoveFiltersButton_Click(object sender, EventArgs e)
        {
            // The drawer-closed handler saves what the spinners have checked, so they are cleared
            // before the drawer is closed. The reload then rebuilds both spinners with nothing
            // checked.
            foreach (var spinner in new[] { this.spinnerWays, this.spinnerAlerts })
                ((EntityFilterAdapter)spinner.Adapter)?.Items.ForEach(i => i.Checked = false);
            this.filterDrawer.CloseDrawer((int)Android.Views.GravityFlags.End);
            // Reset replaces both lists with empty ones and persists them; empty lists make Filter
            // let every occurrence through.
            await this.filter.Reset();
            this.LoadWeek();
        }

        /// <summary>
        /// Called without await from several handlers. The busy indicator covers only the fetch,
        /// and the finally block hides it even if the command throws, in which case the exception
        /// propagates and nothing below runs.
        /// </summary>
        private async void LoadWeek()
        {
            MeltevelActivityBase?.ShowBusyIndicator();

            MyOccurrencesResponse response = null;

            try
            {
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new GetMyWayOccurencesCommand());
            }
            finally
            {
                MeltevelActivityBase?.HideBusyIndicator();
            }

            // A null response goes to the error branch too, reported as GeneralError because there
            // is no ErrorCode to read.
            if (response != null && response.Success)
            {
                // Activity is null when the fragment has been detached during the await; the UI
                // update is then skipped.
                if (this.Activity != null)
                {
                    // Only occurrences with weather are listed or offered as filter options, and
                    // Filter relies on this because it reads Weather.Warning.
                    var withWeather = response.Where(occurence => occurence.Weather != null).ToList();

                    // One entry per distinct WayID, named from the first occurrence in its group;
                    // occurrences for ways 3, 3 and 7 give two entries, 3 and 7. A saved way ID
                    // with no entry here is dropped the next time the drawer closes, since the
                    // save reads only these entries.
                    var wayFilters = new EntityFilterAdapter(this.Activity,
                        withWeather.GroupBy(o => o.WayID).Select(g =>
                            new EntityFilterAdapter.EntityFilter
                            {
                                ID = g.Key,
                                Name = g.First().WayName,
                                Checked = filter.WayIds.Contains(g.Key)
                            }).ToList(), Resource.String.text_label_filters_ways);
                    this.spinnerWays.Adapter = wayFilters;

                    // A fixed list of four alert entries, each ID being the enum value cast to int
                    // and each pre-checked if the saved filter contains it.
                    var alertFilters = new EntityFilterAdapter(this.Activity, new List<EntityFilterAdapter.EntityFilter>
                    {
                        new EntityFilterAdapter.EntityFilter
                        {
                            ID = (int) WeatherWarningType.Clear,
                            Name = this.Resources.GetString(Resource.String.text_alert_clear),
                            Checked = filter.Alerts.Contains(WeatherWarningType.Clear)
                        },
                        new EntityFilterAdapter.EntityFilter
                        {
                            ID = (int) WeatherWarningType.Warmer,
                            Name = this.Resources.GetString(Resource.String.text_alert_warmer),
                            Checked = filter.Alerts.Contains(WeatherWarningType.Warmer)
                        },
                        new EntityFilterAdapter.EntityFilter
                        {
                            ID = (int) WeatherWarningType.Colder,
                            Name = this.Resources.GetString(Resource.String.text_alert_colder),
                            Checked = filter.Alerts.Contains(WeatherWarningType.Colder)
                        },
                        new EntityFilterAdapter.EntityFilter
                        {
                            ID = (int) WeatherWarningType.Rain,
                            Name = this.Resources.GetString(Resource.String.text_alert_rain),
                            Checked = filter.Alerts.Contains(WeatherWarningType.Rain)
                        }                        
                    }, Resource.String.text_label_filters_weather);
                    this.spinnerAlerts.Adapter = alertFilters;

                    // Filtering happens after the spinners are built, so the options list every
                    // way with weather rather than only those that pass the filter.
                    withWeather = this.filter.Filter(withWeather);

                    WayOccurrenceSummaryAdapter waysAdapter = new WayOccurrenceSummaryAdapter(this.Activity, this.weatherViewType, withWeather, response.Units, MeltevelActivityBase.CurrentCulture, isPremium);
                    this.myWays.Adapter = waysAdapter;

                    // When something remains, the drawer is unlocked, refresh is enabled and the
                    // hints are hidden. When nothing remains, the drawer is locked closed only if
                    // the response had no occurrences at all; if five occurrences came back but
                    // the filter or missing weather removed them all, it stays unlocked so the
                    // filters can be changed.
                    if (withWeather.Count > 0)
                    {
                        this.filterDrawer.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
                        this.swipeRefreshLayout.Enabled = true;
                        this.helpLayout.Visibility = ViewStates.Gone;
                        this.addText.Visibility = ViewStates.Gone;
                        moreDetailsButton.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        if (response.Count == 0)
                        {
                            this.filterDrawer.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
                        }
                        else
                        {
                            this.filterDrawer.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
                        }

                        this.swipeRefreshLayout.Enabled = false;
                        this.helpLayout.Visibility = ViewStates.Visible;
                        this.addText.Visibility = ViewStates.Visible;
                        moreDetailsButton.Visibility = ViewStates.Gone;
                    }
                }
            }
            else
            {
                this.helpLayout.Visibility = ViewStates.Gone;
                this.addText.Visibility = ViewStates.Gone;
                VellaTecApplication.Current.NotifyError(response?.ErrorCode ?? ErrorCode.GeneralError);
            }

            // Runs on both branches so the pull-to-refresh spinner always stops.
            this.swipeRefreshLayout.Refreshing = false;
        }

        /// <summary>
        /// Two independent criteria; an empty list puts no restriction on that criterion. The whole
        /// object is persisted under PREFERENCE_MY_WEEK_FILTER.
        /// </summary>
        public class MyWeekFilter
        {
            public MyWeekFilter()
            {
                this.WayIds = new List<int>();
                this.Alerts = new List<WeatherWarningType>();
            }

            public List<int> WayIds { get; set; }

            public List<WeatherWarningType> Alerts { get; set; }

            public async Task Reset()
            {
                this.WayIds = new List<int>();
                this.Alerts = new List<WeatherWarningType>();
                await this.Save(this.WayIds, this.Alerts);
            }

            /// <summary>
            /// The passed lists are stored by reference, so later changes to them affect this
            /// filter.
            /// </summary>
            public async Task Save(List<int> wayIds, List<WeatherWarningType> alerts)
            {
                this.WayIds = wayIds;
                this.Alerts = alerts;

                await VellaTecApplication.Current.Resolve<Client.Services.IStorageService>().SetPreferenceAsync<MyWeekFilter>("PREFERENCE_MY_WEEK_FILTER", this);
            }

            /// <summary>
            /// Within a criterion any match suffices; both criteria must hold together. With WayIds
            /// {3} and Alerts {Rain}, only way 3's occurrences with a Rain warning remain. With
            /// both lists empty, the input list itself is returned.
            /// </summary>
            public List<WayOccurrenceSummary> Filter(List<WayOccurrenceSummary> occurrences)
            {
                if (this.WayIds.Count > 0)
                {
                    occurrences = occurrences.Where(occurrence => this.WayIds.Contains(occurrence.WayID)).ToList();
                }

                if (this.Alerts.Count > 0)
                {
                    occurrences = occurrences.Where(occurrence => this.Alerts.Contains(occurrence.Weather.Warning)).ToList();
                }

                return occurrences;
            }

            /// <summary>
            /// Waits synchronously for the stored filter; when nothing is stored, a new filter with
            /// empty lists is used.
            /// </summary>
            public static MyWeekFilter New()
            {
                MyWeekFilter filter = VellaTecApplication.Current.Resolve<Client.Services.IStorageService>().GetPreferenceAsync<MyWeekFilter>("PREFERENCE_MY_WEEK_FILTER").Result;

                if (filter == null)
                {
                    filter = new MyWeekFilter();
                }

                return filter;
            }
        }
    }
}
