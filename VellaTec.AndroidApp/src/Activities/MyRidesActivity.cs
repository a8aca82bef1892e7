/*
 * Shows the signed-in user's saved rides and the actions on them. LoadRides fetches the list
 * through GetMyWaysCommand, fills a WaySummaryAdapter, and shows the help panel when the list is
 * empty. A floating add button toggles three creation entries: route from map, walking ride, and
 * Strava import. A tap on a ride opens it for editing. A long press records the ride's id in
 * wayIDSelected and opens a popup menu. The popup's handlers read that id to edit, duplicate,
 * delete, or build the reverse route. Each server call is wrapped in the busy indicator, which a
 * finally block hides.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using VellaTec.AndroidApp.Adapters;
using VellaTec.AndroidApp.Extensions;
using VellaTec.AndroidApp.Fragments;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using Google.Android.Material.FloatingActionButton;
using Microsoft.AppCenter.Analytics;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// Portrait only; MainActivity is declared as the parent for up navigation.
    /// </summary>
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ParentActivity = typeof(MainActivity))]
    public class MyRidesActivity : ActivityBase
    {
        /// <summary>
        /// Shown only while there are no rides to list; hidden while the add menu is open or after
        /// a failed load.
        /// </summary>
        RelativeLayout helpLayout;
        SwipeRefreshLayout swipeRefreshLayout;
        ListView myWays;
        /// <summary>
        /// Set by ShowPoppupMenu from the long-pressed row and read later by the popup handlers and
        /// GetWayDetailsAsync, so it always refers to the last row whose menu was opened.
        /// </summary>
        Int32 wayIDSelected;

        /// <summary>
        /// These three buttons and their labels are shown and hidden together by OpenAddMenu and
        /// CloseAddMenu.
        /// </summary>
        FloatingActionButton addDirectionButton;
        TextView addDirectionText;
        FloatingActionButton addWalkingButton;
        TextView addWalkingText;
        FloatingActionButton addStravaButton;
        TextView addStravaText;
        /// <summary>
        /// True while the six add-menu views are visible; AddButton_Click toggles on it.
        /// </summary>
        Boolean addMenuOpened = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Load MyRidesActivity");

            SetContentView(Resource.Layout.MyRidesActivity);

            helpLayout = FindViewById<RelativeLayout>(Resource.Id.HelpLayout);
            Button helpButton = FindViewById<Button>(Resource.Id.HelpButton);
            helpButton.Click += delegate
            {
                Intent intent = new Intent(this, typeof(HelpActivity));
                StartActivity(intent);
            };

            swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
            
            myWays = FindViewById<ListView>(Resource.Id.myWays);
            myWays.ItemClick += MyWays_ItemClick;
            myWays.ItemLongClick += MyWays_ItemLongClick;

            FloatingActionButton addButton = FindViewById<FloatingActionButton>(Resource.Id.addButton);
            addButton.Alpha = 0.75F;
            addButton.Click += AddButton_Click;

            addDirectionButton = FindViewById<FloatingActionButton>(Resource.Id.addDirection);
            addDirectionText = FindViewById<TextView>(Resource.Id.addDirectionTextView);
            addDirectionButton.Click += AddDirectionButton_Click;
            addDirectionButton.Alpha = 0.75F;
            addDirectionText.Alpha = 0.9F;

            addWalkingButton = FindViewById<FloatingActionButton>(Resource.Id.addWalking);
            addWalkingText = FindViewById<TextView>(Resource.Id.addWalkingTextView);
            addWalkingButton.Click += AddWalkingButton_Click;
            addWalkingButton.Alpha = 0.75F;
            addWalkingText.Alpha = 0.9F;

            addStravaButton = FindViewById<FloatingActionButton>(Resource.Id.addStrava);
            addStravaText = FindViewById<TextView>(Resource.Id.addStravaTextView);
            addStravaButton.Click += AddStravaButton_Click;
            addStravaButton.Alpha = 0.75F;
            addStravaText.Alpha = 0.9F;
            
            // LoadRides is async void, so OnCreate returns before the list is filled.
            LoadRides();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Returning from an activity started by the add menu finds the menu collapsed, with
            // the help panel restored if the list is still empty.
            CloseAddMenu();
        }
        
       void AddButton_Click(object sender, EventArgs e)
        {
            if(!addMenuOpened)
            {
                OpenAddMenu();
            }
            else
            {
                CloseAddMenu();
            }
        }

        void OpenAddMenu()
        {
            addMenuOpened = true;
            addDirectionButton.Visibility = ViewStates.Visible;
            addDirectionText.Visibility = ViewStates.Visible;
            addWalkingButton.Visibility = ViewStates.Visible;
            addWalkingText.Visibility = ViewStates.Visible;
            addStravaButton.Visibility = ViewStates.Visible;
            addStravaText.Visibility = ViewStates.Visible;
            // The help panel is hidden so it does not sit under the open menu; CloseAddMenu puts
            // it back when needed.
            if(helpLayout.Visibility==ViewStates.Visible)
            {
                helpLayout.Visibility = ViewStates.Gone;
            }
        }

        void CloseAddMenu()
        {
            // Help comes back only when closing a menu that was actually open and the list holds
            // zero items. On the first OnResume, addMenuOpened is still false, so an adapter that
            // has not loaded yet does not show help by mistake.
            if(addMenuOpened && myWays!=null && myWays.Count==0 && helpLayout!=null)
            {
                helpLayout.Visibility = ViewStates.Visible;
            }
            addMenuOpened = false;
            addDirectionButton.Visibility = ViewStates.Gone;
            addDirectionText.Visibility = ViewStates.Gone;
            addWalkingButton.Visibility = ViewStates.Gone;
            addWalkingText.Visibility = ViewStates.Gone;
            addStravaButton.Visibility = ViewStates.Gone;
            addStravaText.Visibility = ViewStates.Gone;
        }

        void AddDirectionButton_Click(object sender, EventArgs e)
        {
            // The menu is collapsed before navigating so it is not left open behind the new
            // screen.
            CloseAddMenu();
            Intent intent = new Intent(this, typeof(SetDirectionFromMapActivity));
            StartActivity(intent);
        }

        void AddWalkingButton_Click(object sender, EventArgs e)
        {
            CloseAddMenu();
            Intent intent = new Intent(this, typeof(SetWalkingActivity));
            StartActivity(intent);
        }

        void AddStravaButton_Click(object sender, EventArgs e)
        {
            CloseAddMenu();
            // Shown through the support fragment manager under the fragment's own TAG; the premium
            // flag is passed in at construction.
            StravaImportPickerFragment pickerFragment = new StravaImportPickerFragment(isPremium);
            pickerFragment.Show(SupportFragmentManager, StravaImportPickerFragment.TAG);
        }

        void MyWays_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // Rows can also open this same menu through the callback given to WaySummaryAdapter in
            // LoadRides.
            ShowPoppupMenu(e.Position, e.View);
        }

        void ShowPoppupMenu (int position, View view)
        {
            WaySummaryAdapter waySummaryAdapter = (WaySummaryAdapter)myWays.Adapter;
            var waySummary = waySummaryAdapter.GetItem(position);
            // Remembered for the popup handlers, which run after this method has returned.
            wayIDSelected = waySummary.WayID;
            PopupMenu poppupMenu = new PopupMenu(this, view, GravityFlags.Center);
            MenuInflater.Inflate(Resource.Menu.Way_Poppup_Menu, poppupMenu.Menu);
            // Walking rides get no statistic (reverse route) entry.
            if(waySummary.Type==WayType.Walking)
            {
                poppupMenu.Menu.FindItem(Resource.Id.poppupViewStatistic).SetVisible(false);
            }
            poppupMenu.Show();
            // The handler is attached right after Show, on the UI thread, before any item can be
            // clicked.
            poppupMenu.MenuItemClick += Poppup_MenuItemClick;
        }

        /// <summary>
        /// Every case returns at once; the async cases await server calls and then act on
        /// wayIDSelected's ride.
        /// </summary>
        async void Poppup_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            switch(e.Item.ItemId)
            {
                case Resource.Id.poppupEdit:
                    EditRide(wayIDSelected);
                    return;
                case Resource.Id.poppupDupplicate:
                    // Duplication needs the full details, not the summary; if the fetch returns
                    // null or fails, nothing happens.
                    WayDetails way = await GetWayDetailsAsync();
                    if (way != null && way.Success)
                    {
                        this.DuplicateRide(way);
                    }
                    return;
                case Resource.Id.poppupDelete:
                    // Deletion needs confirmation. The Yes handler reads wayIDSelected when it is
                    // clicked, not when the dialog is built.
                    new AlertDialog.Builder(this)
                        .SetTitle(Resource.String.titleMessageDelete)
                        .SetMessage(Resource.String.messageDeleteWay)
                        .SetPositiveButton(Resource.String.yes, async (s, args) => { await DeleteWay(wayIDSelected); })
                        .SetNegativeButton(Resource.String.no, (EventHandler<DialogClickEventArgs>)null)
                        .Show();
                    return;
                case Resource.Id.poppupViewStatistic:
                    ShowBusyIndicator();
                    WayDetails wayDetails = await GetWayDetailsAsync();
                    if (wayDetails != null && wayDetails.Success)
                    {
                        // Builds the reverse route from the ride's last point back to its first.
                        // For example, decoded points A, B, C become the pair [C, A]; any
                        // intermediate points are dropped.
                        var coordinates = GeoCoordinate.DecodePoints(wayDetails.EncodedPoints);
                        coordinates = new System.Collections.Generic.List<GeoCoordinate>() { coordinates.Last(), coordinates.First() };

                        ShowBusyIndicator();
                        DirectionsResponse directionResponse = null;
                        try
                        {
                            // Directions are computed in the ride's own travel mode.
                            directionResponse = await VellaTecApplication.Current.ExecuteCommandAsync<DirectionsResponse>(new ComputeDirectionsCommand(coordinates, wayDetails.Mode));
                        }
                        finally
                        {
                            HideBusyIndicator();
                        }
                        DirectionDetails direction = null;
                        // Only the first returned direction is used; with none, the handler
                        // returns without telling the user.
                        if (directionResponse.Success && directionResponse.Directions.Count > 0)
                        {
                            direction = directionResponse.Directions.First();
                        }

                        if (direction == null)
                        {
                            return;
                        }

                        Intent intent = new Intent(this, typeof(CreateDirectionActivity));
                        // The new route's name is the original name plus the localized "reverse"
                        // word in parentheses.
                        intent.PutExtra(nameof(CreateDirectionActivity.Name), wayDetails.Name + " (" + this.Resources.GetString(Resource.String.reverse) + ")");
                        // The first step supplies the start location, and the remaining steps are
                        // passed as the route's steps.
                        intent.PutExtra(nameof(CreateDirectionActivity.StartLocation), direction.Steps.First().Location);
                        intent.PutExtra(nameof(CreateDirectionActivity.Steps), direction.Steps.Skip(1));
                        intent.PutExtra(nameof(CreateDirectionActivity.TotalDistance), direction.MetricDistance);
                        intent.PutExtra(nameof(CreateDirectionActivity.WayMode), wayDetails.Mode.ToString());
                        intent.PutExtra(nameof(CreateDirectionActivity.EncodedPoints), direction.EncodedPoints);

                        // Duration is in seconds. Under one day it is passed as TimeSpan text, so
                        // 5400 gives "01:30:00". From 86400 upward, Days is at least 1, and the
                        // value is capped at "23:59:00".
                        if (TimeSpan.FromSeconds(direction.Duration).Days == 0)
                        {
                            intent.PutExtra(nameof(CreateDirectionActivity.WayDuration), TimeSpan.FromSeconds(direction.Duration).ToString());
                        }
                        else
                        {
                            intent.PutExtra(nameof(CreateDirectionActivity.WayDuration), TimeSpan.FromHours(23).Add(TimeSpan.FromMinutes(59)).ToString());
                        }

                        StartActivity(intent);
                    }
                    return;
                // Share is listed in the menu but does nothing.
                case Resource.Id.poppupShare:
                    return;
            }
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
           // Nothing is handled here; every item goes to the base class.
           return base.OnContextItemSelected(item);
        }

        /// <summary>
        /// Fetches the full details of the ride in wayIDSelected, passing null as the second
        /// argument. The indicator is hidden even if the command throws, and the exception then
        /// reaches the caller.
        /// </summary>
        async Task<WayDetails> GetWayDetailsAsync()
        {
            ShowBusyIndicator();
            WayDetails wayDetail = null;
            try
            {
                wayDetail = await VellaTecApplication.Current.ExecuteCommandAsync<WayDetails>(new GetWayCommand(wayIDSelected, null));
            }
            finally
            {
                HideBusyIndicator();
            }

            return wayDetail;
        }
        
        void MyWays_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // A plain tap resolves the row to its summary and opens that ride for editing.
            WaySummaryAdapter waySummaryAdapter = (WaySummaryAdapter)myWays.Adapter;
            var waySummary = waySummaryAdapter.GetItem(e.Position);
            EditRide(waySummary.WayID);
        }


        /// <summary>
        /// The ride id is passed under the WayActivity.WayID property name, which the target
        /// activity reads back.
        /// </summary>
        void EditRide(int wayId)
        {
            Intent intent = new Intent(this, typeof(WayActivity));
            intent.PutExtra(nameof(WayActivity.WayID), wayId);
            StartActivity(intent);
        }

        void SwipeRefreshLayout_Refresh(object sender, System.EventArgs e)
        {
            // Pull-to-refresh reloads the whole list and builds a new adapter.
            LoadRides();
        }

        /// <summary>
        /// Shared by first load, pull-to-refresh and post-delete reload. The busy indicator wraps
        /// only the server call; the UI updates follow it.
        /// </summary>
        async void LoadRides()
        {
            MyWaysResponse myWaysResponse;
            ShowBusyIndicator();
            try
            {
                myWaysResponse = await VellaTecApplication.Current.ExecuteCommandAsync<MyWaysResponse>(new GetMyWaysCommand());
            }
            finally
            {
                HideBusyIndicator();
            }
          
            if (myWaysResponse.Success)
            {
                // The help panel follows the ride count: hidden for one or more rides, shown for
                // zero.
                if (myWaysResponse.Count > 0)
                {
                    helpLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    helpLayout.Visibility = ViewStates.Visible;
                }
                
                // Each load replaces the adapter rather than updating it. The adapter gets the
                // popup callback and the current culture for formatting.
                WaySummaryAdapter waySummaryAdapter = new WaySummaryAdapter(this, myWaysResponse, (position, view) => { ShowPoppupMenu(position, view); }, CurrentCulture);
                this.myWays.Adapter = waySummaryAdapter;
            }
            else
            {
                // After a failed load, the help panel is hidden and the error code goes to the
                // application's error notifier.
                helpLayout.Visibility = ViewStates.Gone;
                VellaTecApplication.Current.NotifyError(myWaysResponse.ErrorCode);
            }

            // Stops the pull-to-refresh spinner after either outcome; this also runs after the
            // initial load, when no refresh is active.
            swipeRefreshLayout.Refreshing = false;
        }

        /// <summary>
        /// Deletes the ride on the server. On success it shows a toast and reloads; on failure it
        /// reports the error code.
        /// </summary>
        async Task DeleteWay(int wayID)
        {
            ShowBusyIndicator();
            try
            {
                var response = await VellaTecApplication.Current.ExecuteCommandAsync<DeleteWayReponse>(new DeleteWayCommand(wayID));

                if (response.Success)
                {
                    Toast.MakeText(this, Resource.String.messageDeleteWaySuccessful, ToastLength.Long).Show();
                    // LoadRides is not awaited, so this method's finally hides the indicator while
                    // the reload runs under its own indicator.
                    LoadRides();
                }
                else
                {
                    VellaTecApplication.Current.NotifyError(response.ErrorCode);
                }
            }
            finally
            {
                // Runs on success, on failure, and if the command throws.
                HideBusyIndicator();
            }

        }

        public override void OnBackPressed()
        {
            // Back is routed to the base GoToMain instead of the default back behaviour.
            GoToMain();
        }
    }
}
