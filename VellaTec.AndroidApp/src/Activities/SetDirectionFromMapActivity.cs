/*
 * Lets the user tap numbered waypoints onto a map, compute up to three alternative routes for the
 * chosen travel mode, pick one by tapping its line, and hand it to CreateDirectionActivity.
 * OnCreate wires the buttons and search box, and OnMapReady stores the map and attaches the tap
 * handlers. Map taps add markers, Direction sends them in tap order to ComputeDirectionsCommand,
 * and DisplayDirections draws the returned routes. SelectDirection then colours the routes and
 * shows the distance and duration. The markers list and currentDirection are the shared state.
 * RefreshToolbar derives button visibility from them, and a non-null currentDirection locks marker
 * adding and mode changes until Removemarkers_Click clears it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Text.Format;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Meltevel = VellaTec.Client.Application.Model;
using VellaTec.AndroidApp.Adapters;
using VellaTec.AndroidApp.Extensions;
using VellaTec.AndroidApp.Fragments;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using Google.Android.Material.FloatingActionButton;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VellaTec.AndroidApp.Activities
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SetDirectionFromMapActivity : ActivityBase, IOnMapReadyCallback
    {
        /// <summary>
        /// True while the four mode buttons are shown in place of btnCurrentMode. Only OpenModeMenu
        /// and CloseModeMenu change it.
        /// </summary>
        bool modeMenuOpened;
        /// <summary>
        /// Holds the enum's default value until a mode button is pressed. It is sent with
        /// ComputeDirectionsCommand and passed to the next screen as a string.
        /// </summary>
        Meltevel.WayMode wayMode;
        /// <summary>
        /// Order is meaningful: position + 1 is the marker's label, the list order is the waypoint
        /// order sent for routing, and Cancel removes the last entry.
        /// </summary>
        readonly List<Marker> markers = new List<Marker>();
        Meltevel.DirectionDetails currentDirection;
        List<Polyline> polylines = new List<Polyline>();
        /// <summary>
        /// Maps a drawn polyline's Id back to its route so a tap on a line can select that route.
        /// </summary>
        Dictionary<string, Meltevel.DirectionDetails> polylineDirections = new Dictionary<string, Meltevel.DirectionDetails>();
        /// <summary>
        /// Pin from a place search, kept apart from the route markers. It is removed on the next
        /// map tap, and tapping it turns it into a route marker.
        /// </summary>
        Marker placeMarker;
        FloatingActionButton btnRemovemarkers;
        FloatingActionButton btnCancel;
        FloatingActionButton btnDirection;
        FloatingActionButton btnSave;
        TextView txtDirectionInfos;
        GoogleMap map;
        FloatingActionButton btnCurrentMode;
        FloatingActionButton btnBike;
        FloatingActionButton btnWalking;
        FloatingActionButton btnMotorCycle;
        FloatingActionButton btnKickScooter;
        AutoCompleteTextView placeAutoComplete;
        PlaceAdapter placeAdapter;
        /// <summary>
        /// Makes the routing explanation toast appear only the first time two markers exist in this
        /// activity instance.
        /// </summary>
        bool firstDirectionCompute = true;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must be set before any FindViewById call below.
            SetContentView(Resource.Layout.activity_direction_set_map);

            Analytics.TrackEvent("Load SetDirectionFromMapActivity");


            var mapFragment = (Android.Gms.Maps.SupportMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.map);
            // The map arrives later in OnMapReady. Until then map is null, hence the
            // null-conditional calls in OnResume and the layer picker callback.
            mapFragment.GetMapAsync(this);

            btnRemovemarkers = FindViewById<FloatingActionButton>(Resource.Id.removemarkers);
            // The action buttons start hidden; RefreshToolbar shows the right ones once the map is
            // ready and markers change.
            btnRemovemarkers.Visibility = ViewStates.Gone;
            btnRemovemarkers.Click += Removemarkers_Click;

            btnCancel = FindViewById<FloatingActionButton>(Resource.Id.cancel);
            btnCancel.Visibility = ViewStates.Gone;
            btnCancel.Click += Cancel;

            btnSave = FindViewById<FloatingActionButton>(Resource.Id.save);
            btnSave.Visibility = ViewStates.Gone;
            btnSave.Click += Save;

            btnDirection = FindViewById<FloatingActionButton>(Resource.Id.direction);
            btnDirection.Visibility = ViewStates.Gone;
            btnDirection.Click += Direction;

            btnCurrentMode = FindViewById<FloatingActionButton>(Resource.Id.btnCurrentMode);
            btnCurrentMode.Click += BtnCurrentMode_Click;

            btnBike = FindViewById<FloatingActionButton>(Resource.Id.btnBike);
            btnBike.Click += ChangeMode_Click;

            btnWalking = FindViewById<FloatingActionButton>(Resource.Id.btnWalking);
            btnWalking.Click += ChangeMode_Click;

            btnMotorCycle = FindViewById<FloatingActionButton>(Resource.Id.btnMotorCycle);
            btnMotorCycle.Click += ChangeMode_Click;

            btnKickScooter = FindViewById<FloatingActionButton>(Resource.Id.btnKickScooter);
            btnKickScooter.Click += ChangeMode_Click;

            txtDirectionInfos = FindViewById<TextView>(Resource.Id.txtDirectionInfos);

            placeAdapter = new PlaceAdapter(this);
            placeAutoComplete = FindViewById<AutoCompleteTextView>(Resource.Id.places_autocomplete);
            // Suggestions start after the first typed character.
            placeAutoComplete.Threshold = 1;
            placeAutoComplete.Adapter = placeAdapter;
            placeAutoComplete.ItemClick += PlaceAutoComplete_ItemClick;

            FindViewById<FloatingActionButton>(Resource.Id.changelayers).Click += (s, e) =>
            {

                // After a layer is picked, the custom layer is reapplied to the map if the map is
                // already available.
                var fragment = new LayerMapPickerFragment(isPremium, () => map?.ApplyCustomLayer(isPremium));
                fragment.Show(SupportFragmentManager, LayerMapPickerFragment.TAG);
            };

            FindViewById<ImageView>(Resource.Id.btnHelp).Click += (s, e) =>
            {
                this.OpenUrl("http://help.example/maps");
            };
        }

        protected override void OnResume()
        {
            base.OnResume();

            map?.ApplyCustomLayer(isPremium);
        }

        void ChangeMode_Click(object sender, EventArgs e)
        {
            // The tapped button's view id selects the mode and the matching icon for
            // btnCurrentMode. Any unknown id falls back to Bike. The menu is closed in every case.
            var viewId = ((View)sender).Id;
            switch (viewId)
            {
                case Resource.Id.btnBike:
                    wayMode = WayMode.Bike;
                    btnCurrentMode.SetImageResource(Resource.Drawable.baseline_pedal_bike_24);
                    break;
                case Resource.Id.btnWalking:
                    wayMode = WayMode.Walking;
                    btnCurrentMode.SetImageResource(Resource.Drawable.baseline_directions_walk_24);
                    break;
                case Resource.Id.btnMotorCycle:
                    wayMode = WayMode.MotorCycle;
                    btnCurrentMode.SetImageResource(Resource.Drawable.baseline_motorcycle_24);
                    break;
                case Resource.Id.btnKickScooter:
                    wayMode = WayMode.KickScooter;
                    btnCurrentMode.SetImageResource(Resource.Drawable.baseline_kick_scooter_24);
                    break;
                case Resource.Id.btnCar:
                    wayMode = WayMode.Car;
                    btnCurrentMode.SetImageResource(Resource.Drawable.baseline_directions_car_24);
                    break;
                default:
                    wayMode = WayMode.Bike;
                    btnCurrentMode.SetImageResource(Resource.Drawable.baseline_pedal_bike_24);
                    break;
            }

            CloseModeMenu();
        }

        void BtnCurrentMode_Click(object sender, EventArgs e)
        {
            // The mode cannot be changed while a computed route is shown; clearing the markers
            // resets currentDirection and unlocks it.
            if (currentDirection != null)
                return;

            if (!modeMenuOpened)
            {
                OpenModeMenu();
            }
            else
            {
                CloseModeMenu();

            }
        }

        void OpenModeMenu()
        {
            modeMenuOpened = true;

            btnCurrentMode.Visibility = ViewStates.Gone;
            btnBike.Visibility = ViewStates.Visible;
            btnWalking.Visibility = ViewStates.Visible;
            btnMotorCycle.Visibility = ViewStates.Visible;
            btnKickScooter.Visibility = ViewStates.Visible;
        }

        void CloseModeMenu()
        {
            modeMenuOpened = false;

            btnCurrentMode.Visibility = ViewStates.Visible;
            btnBike.Visibility = ViewStates.Gone;
            btnWalking.Visibility = ViewStates.Gone;
            btnMotorCycle.Visibility = ViewStates.Gone;
            btnKickScooter.Visibility = ViewStates.Gone;
        }

        void PlaceAutoComplete_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Clears the search text and hides the keyboard only when the box is attached to a
            // window, then centres on the chosen address.
            placeAutoComplete.Text = string.Empty;

            if (placeAutoComplete?.WindowToken != null)
            {
                var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(placeAutoComplete.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            }

            placeAutoComplete.ClearFocus();
            var address = placeAdapter.GetItem(e.Position);
            // Arguments are passed longitude first, matching SelectPlace's parameter order.
            SelectPlace(address.Longitude, address.Latitude);
        }

        void SelectPlace(double longitude, double latitude)
        {
            // Zooms to level 17 on the place and drops a search pin there, which is not yet a
            // route waypoint.
            map.Center(new LatLng(latitude, longitude), 17.0f, true);
            placeMarker = map.AddMarker(new GeoCoordinate { Latitude = latitude, Longitude = longitude }, Resource.Drawable.baseline_location_on_24);
        }
        public async void OnMapReady(GoogleMap googleMap)
        {
            // The map is stored before any handler is attached, because the handlers all use the
            // field.
            map = googleMap;

            googleMap.Setup(mapToolbarEnabled: true);
            googleMap.ApplyCustomLayer(isPremium);

            googleMap.MapClick += GoogleMap_MapClick;
            googleMap.MarkerClick += GoogleMap_MarkerClick;
            googleMap.PolylineClick += GoogleMap_PolylineClick;

            // Centres at zoom 17 on the device position when it is available; otherwise the error
            // code is reported and the camera is left as is.
            var result =
                await VellaTecApplication.Current.ExecuteCommandAsync<GetPositionResponse>(new GetPositionCommand());

            if (result.Success)
            {
                googleMap.Center(result.Position, 17.0f);
            }
            else
            {
                VellaTecApplication.Current.NotifyError(result.ErrorCode);
            }

            // With no markers yet, this shows the hint to place the first marker.
            RefreshToolbar();
        }

        void GoogleMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            if (placeMarker != null)
            {
                // Tapping the search pin converts it into a route marker: the pin is removed and
                // the map tap handler is replayed at its position. Taps on route markers are not
                // handled here.
                if (placeMarker.Id == e.Marker.Id)
                {
                    var position = placeMarker.Position;
                    placeMarker.Remove();
                    placeMarker = null;

                    GoogleMap_MapClick(sender, new GoogleMap.MapClickEventArgs(position));
                }
            }
        }

        void GoogleMap_MapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            // Any map tap removes the search pin first, even when the tap is then rejected below.
            if (placeMarker != null)
            {
                placeMarker.Remove();
                placeMarker = null;
            }

            // No markers can be added while a computed route is displayed.
            if (currentDirection != null)
                return;

            // Free users may place only two markers; a third tap opens a dialog whose Yes button
            // starts SubsriptionActivity.
            if (!isPremium && markers.Count >= 2)
            {
                new AlertDialog.Builder(this)
                    .SetTitle(Resource.String.VellaTec)
                    .SetMessage(Resource.String.MaxFreeMode_Message)
                    .SetPositiveButton(Resource.String.yes, (s, args) =>
                    {
                        Intent intent = new Intent(this, typeof(SubsriptionActivity));
                        StartActivity(intent);
                    })
                    .SetNegativeButton(Resource.String.no, (EventHandler<DialogClickEventArgs>)null)
                    .Show();

                return;
            }

            // Hard limit of 80 markers for every user.
            if (markers.Count >= 80)
            {
                Toast.MakeText(this, Resource.String.MaxMarkers, ToastLength.Long).Show();
                return;
            }

            // The label is the 1-based position of the new marker: with two markers already
            // placed, the new one is drawn with "3".
            var letter = (markers.Count + 1).ToString();
            var markerOptions = new MarkerOptions();
            markerOptions.SetPosition(e.Point);
            var bitmapDrawable = WriteOnDrawable(Resource.Drawable.baseline_place_24_3, letter);
            markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(bitmapDrawable.Bitmap));
            var marker = map.AddMarker(markerOptions);
            markers.Add(marker);

            RefreshToolbar();
        }

        void DisplayDirections(DirectionsResponse getDirectionResponse)
        {
            // Fresh collections are created so polyline Ids map only to this response's routes.
            polylines = new List<Polyline>();
            polylineDirections = new Dictionary<string, DirectionDetails>();

            // Shows at most three routes: 5 returned gives 3 drawn, 2 gives 2. With zero a toast
            // is shown and currentDirection stays null, so the toolbar keeps offering Direction.
            var maxDirectionToShow = getDirectionResponse.Directions.Count > 3 ? 3 : getDirectionResponse.Directions.Count;

            if (maxDirectionToShow == 0)
            {
                Toast.MakeText(Android.App.Application.Context, Resource.String.NoResult, ToastLength.Long).Show();
                return;
            }

            for (int o = 0; o < maxDirectionToShow; o++)
            {
                var direction = getDirectionResponse.Directions[o];

                // The first route becomes the default selection, and the camera is fitted to it
                // alone.
                if (o == 0)
                    currentDirection = direction;

                var coordinates = direction.DecodePoints();

                var polyline = map.AddPolyline(coordinates, true);
                if (o == 0)
                {
                    map.Center(coordinates, true);
                }

                polylines.Add(polyline);
                polylineDirections.Add(polyline.Id, direction);
            }

            // Called without an id, so route index 0 is highlighted.
            SelectDirection();
        }

        void DisplayDirectionInfos()
        {
            if (currentDirection == null)
                return;

            // Duration is in seconds and seconds are dropped from the display. For example 5400
            // gives "1 H, 30 min", 2700 gives "45 min", and 86400 or more gives "> 1 Day".
            var timeSpan = TimeSpan.FromSeconds(currentDirection.Duration);
            var durationDisplay = "";

            if (timeSpan.Days >= 1)
                durationDisplay = $"> 1 Day";
            else if (timeSpan.Hours > 0)
                durationDisplay = $"{timeSpan.Hours} H, {timeSpan.Minutes} min";
            else
                durationDisplay = $"{timeSpan.Minutes} min";

            string distanceDisplay = "";
            // Distance uses the current culture's number format, and any unit other than Km is
            // labelled miles.
            if (currentDirection.DistanceUnit == DistanceUnit.Km)
                distanceDisplay = currentDirection.Distance.ToString(CurrentCulture) + " km";
            else
                distanceDisplay = currentDirection.Distance.ToString(CurrentCulture) + " miles";

            txtDirectionInfos.Visibility = ViewStates.Visible;
            txtDirectionInfos.Text = distanceDisplay + " / " + durationDisplay;
        }

        void GoogleMap_PolylineClick(object sender, GoogleMap.PolylineClickEventArgs e)
        {
            // Makes the tapped line's route the current one, which is the route Save will pass on.
            currentDirection = polylineDirections[e.Polyline.Id];

            SelectDirection(e.Polyline.Id);
        }

        void SelectDirection(string polylineId = null)
        {
            if (polylines == null)
                return;

            TypedValue value = new TypedValue();
            var themeResolved = MeltevelApp.CurrentContext.ApplicationContext.Theme.ResolveAttribute(Resource.Attribute.textColorPrimary, value, true);

            // The selected route is drawn red on a dark theme and black otherwise; every other
            // route is dark red or gray.
            for (int i = polylines.Count - 1; i >= 0; i--)
            {
                var polyline = polylines[i];
                // With no id, index 0 is the selected route; with an id, the polyline whose Id
                // matches is selected.
                if ((polylineId == null && i == 0) || polylineId == polyline.Id)
                {
                    polyline.Color = (int)(this.IsDarkTheme() ? Color.Red : Color.Black);
                }
                else
                {
                    polyline.Color = (int)(this.IsDarkTheme() ? Color.DarkRed : Color.Gray);
                }
            }

            DisplayDirectionInfos();
        }

        public override void OnBackPressed()
        {
            // Back undoes one level: a shown route clears all markers, else the last marker is
            // removed, and with no markers the activity closes.
            if (currentDirection != null)
            {
                Removemarkers_Click(null, new EventArgs());
            }
            else if (markers.Count > 0)
            {
                Cancel(null, new EventArgs());
            }
            else
            {
                base.OnBackPressed();
            }
        }

        void Removemarkers_Click(object sender, EventArgs e)
        {
            // Clear removes every marker, polyline and overlay, including the custom layer, so the
            // layer is applied again.
            map.Clear();
            map.ApplyCustomLayer(isPremium);
            markers.Clear();
            currentDirection = null;
            RefreshToolbar();
        }

        void Cancel(object sender, EventArgs e)
        {
            // Needs at least one marker. It is reached only from the Cancel button, which is
            // visible only with one or more markers, or from back with markers present.
            var lastMarker = markers[markers.Count - 1];
            lastMarker.Remove();
            markers.Remove(lastMarker);

            RefreshToolbar();
        }

        async void Direction(object sender, EventArgs e)
        {
            // Waypoints are sent in the order they were tapped.
            var points = GetDirectionMarkerPoints();

            DirectionsResponse getDirectionResponse;
            // The busy indicator is hidden in finally, so it disappears even if the command
            // throws.
            ShowBusyIndicator();
            try
            {
                Analytics.TrackEvent("Compute direction");
                getDirectionResponse = await VellaTecApplication.Current.ExecuteCommandAsync<DirectionsResponse>(new ComputeDirectionsCommand(points, wayMode));
            }
            finally
            {
                HideBusyIndicator();
            }

            if (getDirectionResponse.Success)
            {
                DisplayDirections(getDirectionResponse);
            }
            else if (getDirectionResponse.ErrorCode == ErrorCode.DirectionNotAvailable)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, Resource.String.ResultNotTrusted, ToastLength.Long).Show();
            }
            else
            {
                VellaTecApplication.Current.NotifyError(getDirectionResponse.ErrorCode);
            }

            // The toolbar switches to the save state only if DisplayDirections set
            // currentDirection.
            CloseModeMenu();
            RefreshToolbar();
        }

        void Save(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(CreateDirectionActivity));
            // The first step's location is passed as the start, and the remaining steps are passed
            // separately. This relies on the Save button being shown only once a route exists.
            intent.PutExtra<GeoCoordinate>("StartLocation", currentDirection.Steps.First().Location);
            intent.PutExtra<IEnumerable<DirectionStep>>("Steps", currentDirection.Steps.Skip(1));
            intent.PutExtra("TotalDistance", currentDirection.MetricDistance);
            intent.PutExtra("WayMode", wayMode.ToString());
            intent.PutExtra("EncodedPoints", currentDirection.EncodedPoints);
            // Durations under a day are passed as a TimeSpan string, for example 5400 s as
            // "01:30:00". A day or more is capped at "23:59:00".
            if (TimeSpan.FromSeconds(currentDirection.Duration).Days == 0)
                intent.PutExtra("WayDuration", TimeSpan.FromSeconds(currentDirection.Duration).ToString());
            else
                intent.PutExtra("WayDuration", TimeSpan.FromHours(23).Add(TimeSpan.FromMinutes(59)).ToString());

            StartActivity(intent);
        }

        List<GeoCoordinate> GetDirectionMarkerPoints()
        {
            var points = new List<GeoCoordinate>();

            foreach (var marker in markers)
            {
                points.Add(new GeoCoordinate
                {
                    Latitude = marker.Position.Latitude,
                    Longitude = marker.Position.Longitude
                });
            }

            return points;
        }

        void RefreshToolbar()
        {
            // Four toolbar states: no markers, one marker, two or more without a route (Direction
            // offered), or a computed route (Save offered). Each call also shows the matching hint
            // toast.
            if (markers.Count == 0)
            {
                Toast.MakeText(this, Resource.String.setDirectionOnMap, ToastLength.Long).Show();
                btnRemovemarkers.Visibility = ViewStates.Gone;
                btnCancel.Visibility = ViewStates.Gone;
                btnDirection.Visibility = ViewStates.Gone;
                btnSave.Visibility = ViewStates.Gone;
                txtDirectionInfos.Visibility = ViewStates.Gone;
            }
            else if (markers.Count == 1)
            {
                Toast.MakeText(this, Resource.String.setDirectionSecondMarkerOnMap, ToastLength.Long).Show();
                btnRemovemarkers.Visibility = ViewStates.Visible;
                btnCancel.Visibility = ViewStates.Visible;
                btnDirection.Visibility = ViewStates.Gone;
                btnSave.Visibility = ViewStates.Gone;
                txtDirectionInfos.Visibility = ViewStates.Gone;
            }
            else if (currentDirection == null) //No computed direction yet
            {
                if (firstDirectionCompute)
                {
                    Toast.MakeText(this, Resource.String.explainDirectionComputing, ToastLength.Long).Show();
                    firstDirectionCompute = false;
                }

                btnRemovemarkers.Visibility = ViewStates.Visible;
                btnCancel.Visibility = ViewStates.Visible;
                btnDirection.Visibility = ViewStates.Visible;
                btnSave.Visibility = ViewStates.Gone;
                txtDirectionInfos.Visibility = ViewStates.Gone;
            }
            else //Can save
            {
                Toast.MakeText(this, Resource.String.explainSave, ToastLength.Long).Show();
                btnRemovemarkers.Visibility = ViewStates.Visible;
                btnCancel.Visibility = ViewStates.Gone;
                btnDirection.Visibility = ViewStates.Gone;
                btnSave.Visibility = ViewStates.Visible;
            }
        }

        BitmapDrawable WriteOnDrawable(int drawableId, string text)
        {
            // Copy with mutable set to true gives Canvas a bitmap it can draw on without altering
            // the decoded resource.
            var bitmap = BitmapFactory.DecodeResource(Resources, drawableId).Copy(Bitmap.Config.Argb8888, true);
            var paint = new Paint();

            paint.SetStyle(Paint.Style.Fill);
            paint.Color = Color.White;
            paint.TextSize = 30;
            paint.TextAlign = Paint.Align.Center;

            var canvas = new Canvas(bitmap);
            // White 30 px text is centred horizontally. The y value is the text baseline, so the
            // label sits just above the vertical centre.
            canvas.DrawText(text, bitmap.Width / 2, bitmap.Height / 2, paint);

            return new BitmapDrawable(Resources, bitmap);
        }
    }
}
