/*
 * Shows on a Google map the ways found around a chosen place, filtered by travel mode and by
 * public or private visibility, and opens a summary popup when one of them is tapped. OnCreate
 * wires the UI and requests the map, and OnMapReady stores it and calls InitializePlaceAsync,
 * which fetches the current place and then calls DisplayRidesAsync. Picking a mode, choosing an
 * autocomplete suggestion or resetting to the own position all end in DisplayRidesAsync again.
 * Each redraw first removes the previous polylines, markers and perimeter circle. A tapped
 * polyline is looked up by id in polylineRides to get the way and partition for the popup, and
 * only one popup is held at a time.
 */
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Widget;
using VellaTec.AndroidApp.Extensions;
using VellaTec.AndroidApp.Adapters;
using VellaTec.Client.Application.Model;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps;
using VellaTec.AndroidApp.Fragments;
using Android.Views;
using Google.Android.Material.FloatingActionButton;
using VellaTec.AndroidApp.Views;
using System.Threading.Tasks;

namespace VellaTec.AndroidApp.Activities
{
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class PublicRidesActivity : ActivityBase, IOnMapReadyCallback
    {
        /// <summary>
        /// Used both as the search radius sent with GetPublicWaysCommand and as the radius of the
        /// drawn circle, so the circle outlines exactly the queried area.
        /// </summary>
        private const int RADIUS = 100000; //in meter

        /// <summary>
        /// True while the four mode buttons are expanded; only OpenModeMenu and CloseModeMenu
        /// change it.
        /// </summary>
        private bool modeMenuOpened = false;

        public WayMode WayMode { get; set; }
        /// <summary>
        /// Read from the launching intent in OnCreate and used for the query, the title, the logo
        /// and the info text.
        /// </summary>
        public WayVisibility WayVisibility { get; set; }

        /// <summary>
        /// value => Polyline, Id on ride, Partition Id
        /// </summary>
        private readonly Dictionary<string, (Polyline, int, int)> polylineRides;
        /// <summary>
        /// Color palette that drawn ways cycle through; filled once in OnCreate according to the
        /// theme.
        /// </summary>
        private readonly List<int> rideColors;
        /// <summary>
        /// Holds two markers, start and end, for every drawn way so they can be removed on the next
        /// redraw.
        /// </summary>
        private readonly List<Marker> markers;

        /// <summary>
        /// Null whenever no perimeter is drawn; DisplayRidesAsync removes and recreates it.
        /// </summary>
        private Circle perimeterCircle;
        /// <summary>
        /// Null until OnMapReady runs; DisplayRidesAsync does nothing while it is null.
        /// </summary>
        private GoogleMap googleMap;
        /// <summary>
        /// Last place returned by GetPlaceCommand; while it is null no rides are drawn.
        /// </summary>
        private PlaceSummary place;
        private AutoCompleteTextView placeAutoComplete;
        private PlaceAdapter placeAdapter;

        private FloatingActionButton btnRideMode;
        private FloatingActionButton btnBikeMode;
        private FloatingActionButton btnWalkingMode;
        private FloatingActionButton btnMotorCycleMode;
        private FloatingActionButton btnKickScooterMode;

        /// <summary>
        /// A non-null value means a popup is showing, which OnBackPressed relies on.
        /// </summary>
        private PopupWindow popupWindow;
        /// <summary>
        /// Anchor view that popups are centered on.
        /// </summary>
        private RelativeLayout view;
        public PublicRidesActivity()
        {
            // The collections are created here so they exist before OnCreate and before any map
            // callback.
            polylineRides = new Dictionary<string, (Polyline, int, int)>();
            rideColors = new List<int>();
            markers = new List<Marker>();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Analytics.TrackEvent("Load PublicRidesActivity");

            SetContentView(Resource.Layout.publicRidesActivity);

            // Must run before any drawing, because DisplayRidesAsync indexes into rideColors.
            InitializeRideColors();

            // The extra must hold a WayVisibility name, matched ignoring case; Enum.Parse throws
            // when it is missing or unknown, so the launching intent has to set it.
            WayVisibility = Enum.Parse<WayVisibility>(Intent.GetStringExtra("WayVisibility"), true);

            var mapFragment = (Android.Gms.Maps.SupportMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.map);
            // The map arrives later through OnMapReady, which starts the first load; everything
            // below runs before it.
            mapFragment.GetMapAsync(this);

            view = FindViewById<RelativeLayout>(Resource.Id.mainContent);

            FindViewById<TextView>(Resource.Id.lblTitle).SetText(WayVisibility == WayVisibility.Public ? Resource.String.title_public_rides : Resource.String.title_private_rides);
            FindViewById<ImageView>(Resource.Id.btnLogo).SetImageResource(WayVisibility == WayVisibility.Public ? Resource.Drawable.icon_rides_public : Resource.Drawable.icon_rides);
            FindViewById<ImageView>(Resource.Id.btnMyPosition).Click += MyPosition_Click;

            placeAdapter = new PlaceAdapter(this);

            placeAutoComplete = FindViewById<AutoCompleteTextView>(Resource.Id.txtAutoComplete);
            // Suggestions appear from the first typed character.
            placeAutoComplete.Threshold = 1;
            placeAutoComplete.Adapter = placeAdapter;
            placeAutoComplete.ItemClick += PlaceAutoComplete_ItemClick;

            FindViewById<ImageView>(Resource.Id.btnInfo).Click += BtnInfo_Click;

            // Bike is the starting mode; no rides are loaded here because the first load waits for
            // the map.
            WayMode = WayMode.Bike;
            btnRideMode = FindViewById<FloatingActionButton>(Resource.Id.btn_rideMode);
            btnRideMode.Click += BtnRideMode_Click;
            btnBikeMode = FindViewById<FloatingActionButton>(Resource.Id.btn_bike_mode);
            btnBikeMode.Click += ChangeMode_Click;
            btnWalkingMode = FindViewById<FloatingActionButton>(Resource.Id.btn_walking_mode);
            btnWalkingMode.Click += ChangeMode_Click;
            btnMotorCycleMode = FindViewById<FloatingActionButton>(Resource.Id.btn_motorcycle_mode);
            btnMotorCycleMode.Click += ChangeMode_Click;
            btnKickScooterMode = FindViewById<FloatingActionButton>(Resource.Id.btn_kickscooter_mode);
            btnKickScooterMode.Click += ChangeMode_Click;
            FindViewById<FloatingActionButton>(Resource.Id.btn_layer).Click += (sender, e) =>
            {
                // The picker re-applies the custom layer through this callback; the null check
                // covers a tap before the map is ready.
                new LayerMapPickerFragment(isPremium, () => this.googleMap?.ApplyCustomLayer(isPremium))
                    .Show(this.SupportFragmentManager, LayerMapPickerFragment.TAG);
            };
            FindViewById<ImageView>(Resource.Id.btnRouteColorInfo).Click += (sender, e) =>
            {
                this.OpenUrl("http://dev-www.example/maps");
            };
        }

        private void BtnRideMode_Click(object sender, EventArgs e)
        {
            if (!modeMenuOpened)
            {
                OpenModeMenu();
            }
            else
            {
                CloseModeMenu();
            }
        }

        /// <summary>
        /// Maps the tapped button's id to a WayMode and the matching icon on the main mode button;
        /// an unknown id falls back to Bike. The menu is then closed and the rides are reloaded for
        /// the new mode.
        /// </summary>
        private async void ChangeMode_Click(object sender, EventArgs e)
        {
            switch ((sender as FloatingActionButton).Id)
            {
                case Resource.Id.btn_bike_mode: WayMode = WayMode.Bike; btnRideMode.SetImageResource(Resource.Drawable.icon_rideBike); break;
                case Resource.Id.btn_walking_mode: WayMode = WayMode.Footway; btnRideMode.SetImageResource(Resource.Drawable.icon_walk); break;
                case Resource.Id.btn_motorcycle_mode: WayMode = WayMode.Motorcycle; btnRideMode.SetImageResource(Resource.Drawable.icon_rideMotorCycle); break;
                case Resource.Id.btn_kickscooter_mode: WayMode = WayMode.KickScooter; btnRideMode.SetImageResource(Resource.Drawable.icon_rideScooter); break;
                default: WayMode = WayMode.Bike; btnRideMode.SetImageResource(Resource.Drawable.icon_rideBike); break;
            }

            CloseModeMenu();
            await DisplayRidesAsync();
        }

        /// <summary>
        /// The main mode button is hidden while the four choices are shown; CloseModeMenu reverses
        /// every visibility set here.
        /// </summary>
        private void OpenModeMenu()
        {
            modeMenuOpened = true;
            btnRideMode.Visibility = ViewStates.Gone;
            btnBikeMode.Visibility = ViewStates.Visible;
            btnWalkingMode.Visibility = ViewStates.Visible;
            btnMotorCycleMode.Visibility = ViewStates.Visible;
            btnKickScooterMode.Visibility = ViewStates.Visible;
        }

        private void CloseModeMenu()
        {
            modeMenuOpened = false;
            btnRideMode.Visibility = ViewStates.Visible;
            btnBikeMode.Visibility = ViewStates.Gone;
            btnWalkingMode.Visibility = ViewStates.Gone;
            btnMotorCycleMode.Visibility = ViewStates.Gone;
            btnKickScooterMode.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Clears the stored place preference and reloads the place, so the map goes back to the
        /// default place; if the reset fails, the error is shown and the map is left as it is.
        /// </summary>
        private async void MyPosition_Click(object sender, EventArgs e)
        {
            var response = await VellaTec.Client.VellaTecApplication.Current.ExecuteCommandAsync(new ResetPlacePreferenceCommand());
            if (!response.Success)
            {
                VellaTec.Client.VellaTecApplication.Current.NotifyError(response.ErrorCode);
                return;
            }
            await InitializePlaceAsync();
        }

        private async void PlaceAutoComplete_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            placeAutoComplete.Text = string.Empty;

            // The keyboard can only be hidden while the field is attached to a window, so a
            // missing token skips that step.
            if (placeAutoComplete?.WindowToken != null)
            {
                var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(placeAutoComplete.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            }

            placeAutoComplete.ClearFocus();

            var address = placeAdapter.GetItem(e.Position);
            // The order is longitude first, then latitude, as SelectPlace expects.
            await SelectPlace(address.Longitude, address.Latitude);
        }

        /// <summary>
        /// Stores the chosen coordinates as the place preference, then reloads through
        /// InitializePlaceAsync, which reads the place back and redraws around it.
        /// </summary>
        private async Task SelectPlace(double longitude, double latitude)
        {
            ShowBusyIndicator();

            await VellaTec.Client.VellaTecApplication.Current.ExecuteCommandAsync(new SetPlacePreferenceCommand(longitude, latitude));

            HideBusyIndicator();

            await InitializePlaceAsync();
        }

        /// <summary>
        /// On failure place keeps its previous value, so the redraw that follows uses the old
        /// place, or returns at once when no place has been loaded yet.
        /// </summary>
        protected async Task InitializePlaceAsync()
        {
            ShowBusyIndicator();

            var response = await VellaTec.Client.VellaTecApplication.Current.ExecuteCommandAsync(new GetPlaceCommand());
            if (response.Success)
            {
                place = response.Place;
            }
            else
            {
                VellaTec.Client.VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }

            // Awaited before the busy indicator is hidden so the indicator stays up until the
            // redraw is done.
            await DisplayRidesAsync();

            HideBusyIndicator();
        }

        /// <summary>
        /// Stores and prepares the map, limits zoom-out to level 8, hooks polyline clicks and then
        /// starts the first load.
        /// </summary>
        public async void OnMapReady(GoogleMap googleMap)
        {
            this.googleMap = googleMap;
            this.googleMap.Setup();
            this.googleMap.ApplyCustomLayer(isPremium);
            this.googleMap.SetMinZoomPreference(8);
            // Hooked before the first load so the lines drawn by it respond to taps.
            this.googleMap.PolylineClick += GoogleMap_PolylineClick;

            await InitializePlaceAsync();
        }

        private void GoogleMap_PolylineClick(object sender, GoogleMap.PolylineClickEventArgs e)
        {
            // Taps on polylines that are not in the dictionary are ignored.
            if (!polylineRides.ContainsKey(e.Polyline.Id))
            {
                return;
            }

            var wayId = polylineRides[e.Polyline.Id].Item2;
            var partitionId = polylineRides[e.Polyline.Id].Item3;

            ShowWaySummaryPopup(wayId, partitionId);
        }

        /// <summary>
        /// Returns at once when either the place or the map is still missing. Old overlays are
        /// removed before the request, so when the request fails the map is left without rides or
        /// circle.
        /// </summary>
        private async Task DisplayRidesAsync()
        {
            if (place == null || googleMap == null)
            {
                return;
            }

            foreach (var ride in polylineRides)
            {
                // Each polyline is removed from the map before the dictionary that tracks it is
                // cleared.
                ride.Value.Item1.Remove();
            }
            polylineRides.Clear();

            foreach (var previousMarker in markers)
            {
                previousMarker.Remove();
            }
            markers.Clear();

            perimeterCircle?.Remove();
            perimeterCircle = null;

            ShowBusyIndicator();

            var response = await VellaTec.Client.VellaTecApplication.Current.ExecuteCommandAsync(new GetPublicWaysCommand(WayMode, WayVisibility, place.Location, RADIUS));
            if (response.Success)
            {
                // The index wraps to 0 when it passes the palette. With the 11 light-theme colors
                // the 12th drawn way gets Black again; with the 3 dark-theme colors the 4th way
                // gets Red again.
                int rideColorIndex = 0;
                foreach (var way in response)
                {
                    // Ways without encoded points are skipped entirely: no line, no markers and no
                    // color used.
                    if (!string.IsNullOrEmpty(way.EncodedPoints))
                    {
                        if (rideColorIndex >= rideColors.Count)
                        {
                            rideColorIndex = 0;
                        }

                        var wayPoints = GeoCoordinate.DecodePoints(way.EncodedPoints);
                        var line = googleMap.AddPolyline(wayPoints, true, rideColors[rideColorIndex]);
                        // Keyed by polyline id so GoogleMap_PolylineClick can find the way and
                        // partition of a tapped line.
                        polylineRides.Add(line.Id, (line, way.WayID, way.PartitionID));
                        // The first and last decoded points become the start and end markers.
                        markers.Add(googleMap.AddMarker(wayPoints.First(), Resource.Drawable.map_icon_start));
                        markers.Add(googleMap.AddMarker(wayPoints.Last(), Resource.Drawable.map_icon_end));
                        ++rideColorIndex;
                    }
                }

                // add circle for perimeter
                perimeterCircle = googleMap.Circle(place.Location, RADIUS);

                // Centers on the place at zoom 11 only when the query succeeded.
                googleMap.Center(place.Location, 11);
            }
            else
            {
                VellaTec.Client.VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }

            HideBusyIndicator();
        }

        private void InitializeRideColors()
        {
            // Clearing first keeps repeated calls from adding the colors twice.
            rideColors.Clear();
            if (this.IsDarkTheme())
            {
                rideColors.Add((int)Android.Graphics.Color.Red);
                rideColors.Add((int)Android.Graphics.Color.Magenta);
                rideColors.Add((int)Android.Graphics.Color.OrangeRed);
            }
            else
            {
                rideColors.Add((int)Android.Graphics.Color.Black);
                rideColors.Add((int)Android.Graphics.Color.Red);
                rideColors.Add((int)Android.Graphics.Color.BlueViolet);
                rideColors.Add((int)Android.Graphics.Color.OrangeRed);
                rideColors.Add((int)Android.Graphics.Color.Yellow);
                rideColors.Add((int)Android.Graphics.Color.Blue);
                rideColors.Add((int)Android.Graphics.Color.Pink);
                rideColors.Add((int)Android.Graphics.Color.DarkSeaGreen);
                rideColors.Add((int)Android.Graphics.Color.GreenYellow);
                rideColors.Add((int)Android.Graphics.Color.DarkBlue);
                rideColors.Add((int)Android.Graphics.Color.DarkRed);
            }
        }

        public override void OnBackPressed()
        {
            // Back closes an open popup first and leaves the activity only when none is showing.
            if (this.popupWindow != null)
            {
                ClosePopup();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Loads the way and then the account of its owner, taken from the way's UserID in the same
        /// partition. The popup opens only when both calls succeed; otherwise the error of the way
        /// call is reported, or that of the account call if only it failed.
        /// </summary>
        private async void ShowWaySummaryPopup(int wayId, int partitionId)
        {
            ShowBusyIndicator();
             
            var wayResponse = await VellaTec.Client.VellaTecApplication.Current.ExecuteCommandAsync(new GetWayCommand(wayId, partitionId));
            // Runs after the way call because it needs the UserID from that response.
            var accountResponse = await VellaTec.Client.VellaTecApplication.Current.ExecuteCommandAsync(new GetAccountCommand(wayResponse.UserID, partitionId));

            if (wayResponse.Success && accountResponse.Success)
            {
                ShowWaySummaryPopup(wayResponse, accountResponse);
            }
            else if (!wayResponse.Success)
            {
                VellaTec.Client.VellaTecApplication.Current.NotifyError(wayResponse.ErrorCode);
            }
            else if (!accountResponse.Success)
            {
                VellaTec.Client.VellaTecApplication.Current.NotifyError(accountResponse.ErrorCode);
            }

            HideBusyIndicator();
        }

        private void ShowWaySummaryPopup(WayDetails way, GetAccountResponse account)
        {
            Analytics.TrackEvent("Display PublicRide");
            // Any open popup is dismissed first so only one is ever held in popupWindow.
            ClosePopup();

            var waySummaryView = LayoutInflater.Inflate(Resource.Layout.waySummaryView, null);
            WaySummaryView.BuildWaySummaryView(waySummaryView, this, way, account, CurrentCulture);

            ShowPoppup(waySummaryView);
        }

        private void BtnInfo_Click(object sender, EventArgs e)
        {
            ClosePopup();

            var infoView = LayoutInflater.Inflate(Resource.Layout.infoView, null);

            // Title and description follow the visibility the activity was opened with.
            infoView.FindViewById<TextView>(Resource.Id.lblInfoTitle).SetText(WayVisibility == WayVisibility.Public ? Resource.String.title_public_rides : Resource.String.title_private_rides);
            infoView.FindViewById<TextView>(Resource.Id.lblDescription).SetText(WayVisibility == WayVisibility.Public ? Resource.String.mapMessage_public_rides : Resource.String.mapMessage_private_rides);

            ShowPoppup(infoView);
        }

        private void ShowPoppup(View poppupView)
        {
            // The popup sizes to its content and is centered on the main layout below.
            this.popupWindow = new PopupWindow(poppupView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            // Elevation can only be set from Lollipop on, so older devices skip it.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                this.popupWindow.Elevation = 5;
            }

            // find close button and add action
            poppupView.FindViewById<ImageButton>(Resource.Id.btnClose).Click += (s, a) =>
            {
                ClosePopup();
            };

            // show the popup window
            this.popupWindow.ShowAtLocation(view, GravityFlags.Center, 0, 0);
        }

        private void ClosePopup()
        {
            this.popupWindow?.Dismiss();
            // Reset to null so OnBackPressed falls through to the default behavior once the popup
            // is gone.
            this.popupWindow = null;
        }
    }
}
