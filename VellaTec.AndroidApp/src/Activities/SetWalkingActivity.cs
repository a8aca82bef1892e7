/*
 * Lets the user mark a circular walking area on a map with two taps: the first sets the centre,
 * the second sets a point whose position with the centre defines the circle. It then passes both
 * points, the chosen travel mode and a fixed one-hour duration to CreateWalkingActivity. All
 * progress is held in circleCenterPoint and circleRadiusPoint: neither set, centre only, or both
 * set. RefreshScreen reads these to pick the hint toast and to show or hide the Cancel and Save
 * buttons. A place search centres the map and drops a marker, and tapping that marker counts as a
 * map tap at its spot. Cancel and Back clear the map and reset both points.
 */
using System.Collections.Generic;
using System.Drawing;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Widget;
using Android.Views.InputMethods;
using VellaTec.AndroidApp.Extensions;
using VellaTec.AndroidApp.Fragments;
using VellaTec.AndroidApp.Adapters;
using VellaTec.AndroidApp;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using System;
using Microsoft.AppCenter.Analytics;
using Google.Android.Material.FloatingActionButton;
using Android.Content.PM;

namespace VellaTec.AndroidApp.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class SetWalkingActivity : ActivityBase, IOnMapReadyCallback
    {
        #region fields

        private FloatingActionButton btnCancel, btnSave;
        /// <summary>
        /// True while the five mode buttons are shown in place of btnCurrentMode; only OpenModeMenu
        /// and CloseModeMenu change it.
        /// </summary>
        private bool modeMenuOpened;

        /// <summary>
        /// Holds WayMode's default value until a mode button is tapped; Save sends its enum name.
        /// </summary>
        private WayMode wayMode;
        private GoogleMap map;

        /// <summary>
        /// Circle centre, set by the first map tap; null means nothing has been chosen yet.
        /// </summary>
        private GeoCoordinate circleCenterPoint;
        /// <summary>
        /// Second tapped point, passed with the centre to map.Circle; stays null until a centre
        /// exists and another tap arrives.
        /// </summary>
        private GeoCoordinate circleRadiusPoint;

        private FloatingActionButton btnCurrentMode;
        private FloatingActionButton btnBike;
        private FloatingActionButton btnWalking;
        private FloatingActionButton btnMotorCycle;
        private FloatingActionButton btnKickScooter;
        private FloatingActionButton btnGolf;
        /// <summary>
        /// Marker from the place search; any map tap removes it.
        /// </summary>
        private Marker placeMarker;
        private AutoCompleteTextView placeAutoComplete;
        private PlaceAdapter placeAdapter;
        #endregion

        #region X
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Analytics.TrackEvent("Load SetWalkingActivity");

            SetContentView(Resource.Layout.activity_set_walk);

            var mapFragment = (SupportMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.map);
            // The map arrives later in OnMapReady, so map stays null until then; that is why the
            // layer callbacks and OnResume use map?.
            mapFragment.GetMapAsync(this);

            btnCancel = FindViewById<FloatingActionButton>(Resource.Id.btnCancel);
            // Both action buttons start hidden; RefreshScreen at the end of OnCreate sets them
            // from the circle state.
            btnCancel.Visibility = Android.Views.ViewStates.Gone;
            btnCancel.Click += Cancel;

            btnSave = FindViewById<FloatingActionButton>(Resource.Id.btnSave);
            btnSave.Visibility = Android.Views.ViewStates.Gone;
            btnSave.Click += Save;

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

            btnGolf = FindViewById<FloatingActionButton>(Resource.Id.btnGolf);
            btnGolf.Click += ChangeMode_Click;

            placeAdapter = new PlaceAdapter(this);
            placeAutoComplete = FindViewById<AutoCompleteTextView>(Resource.Id.place_autocomplete);
            // A threshold of 1 makes suggestions appear after a single typed character.
            placeAutoComplete.Threshold = 1;
            placeAutoComplete.Adapter = placeAdapter;
            placeAutoComplete.ItemClick += PlaceAutoComplete_ItemClick;

            {
                var btnChangeLayer = FindViewById<FloatingActionButton>(Resource.Id.btnChangeLayer);
                btnChangeLayer.Click += (sender, e) => {
                    // The picker receives isPremium and a callback that reapplies the layer; map?
                    // skips the reapply if the map is not ready yet.
                    new LayerMapPickerFragment(isPremium, () => {
                        map?.ApplyCustomLayer(isPremium);
                    }).Show(SupportFragmentManager, LayerMapPickerFragment.TAG);
                };
            }

            {
                var googleMap = FindViewById<ImageView>(Resource.Id.googleMap);
                googleMap.Click += (sender, e) => { this.OpenUrl("http://maps.example/maps"); };
            }

            // With no centre set, this shows the first hint toast and keeps both action buttons
            // hidden.
            RefreshScreen();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The layer is applied again each time the screen comes back to the foreground;
            // skipped while the map is still null.
            map?.ApplyCustomLayer(isPremium);
        }

        private void ChangeMode_Click(object sender, EventArgs e)
        {
            // The mode is chosen from the tapped button's view Id. An unknown Id falls back to
            // Bicycle, and each case also swaps btnCurrentMode's icon to match.
            switch (((FloatingActionButton)sender).Id)
            {
                case Resource.Id.btnBike:
                    wayMode = WayMode.Bicycle;
                    btnCurrentMode.SetImageResource(Resource.Drawable.icon_mountain);
                    break;

                case Resource.Id.btnWalking:
                    wayMode = WayMode.Walking;
                    btnCurrentMode.SetImageResource(Resource.Drawable.icon_walking_blue);
                    break;

                case Resource.Id.btnMotorCycle:
                    wayMode = WayMode.MotorCycle;
                    btnCurrentMode.SetImageResource(Resource.Drawable.icon_motorcycle);
                    break;

                case Resource.Id.btnKickScooter:
                    wayMode = WayMode.KickScooter;
                    btnCurrentMode.SetImageResource(Resource.Drawable.icon_kickscooter);
                    break;

                case Resource.Id.btnGolf:
                    wayMode = WayMode.Golf;
                    btnCurrentMode.SetImageResource(Resource.Drawable.icon_golf);
                    break;

                default:
                    wayMode = WayMode.Bicycle;
                    btnCurrentMode.SetImageResource(Resource.Drawable.icon_mountain);
                    break;
            }

            // Picking a mode always collapses the menu back to the single mode button.
            CloseModeMenu();
        }

        private void BtnCurrentMode_Click(object sender, EventArgs e)
        {
            // The same button both opens and closes the menu, depending on modeMenuOpened.
            if (!modeMenuOpened)
            {
                OpenModeMenu();
            }
            else
            {
                CloseModeMenu();
            }
        }

        private void OpenModeMenu()
        {
            modeMenuOpened = true;
            // The current-mode button is hidden while the choices are shown, and CloseModeMenu
            // restores it.
            btnCurrentMode.Visibility = Android.Views.ViewStates.Gone;
            btnBike.Visibility = Android.Views.ViewStates.Visible;
            btnWalking.Visibility = Android.Views.ViewStates.Visible;
            btnMotorCycle.Visibility = Android.Views.ViewStates.Visible;
            btnKickScooter.Visibility = Android.Views.ViewStates.Visible;
            btnGolf.Visibility = Android.Views.ViewStates.Visible;
        }

        private void CloseModeMenu()
        {
            modeMenuOpened = false;
            btnCurrentMode.Visibility = Android.Views.ViewStates.Visible;
            btnBike.Visibility = Android.Views.ViewStates.Gone;
            btnWalking.Visibility = Android.Views.ViewStates.Gone;
            btnMotorCycle.Visibility = Android.Views.ViewStates.Gone;
            btnKickScooter.Visibility = Android.Views.ViewStates.Gone;
            btnGolf.Visibility = Android.Views.ViewStates.Gone;
        }

        private void PlaceAutoComplete_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The search box is emptied, the keyboard hidden and focus cleared before the map
            // moves, so the suggestion list does not stay over the map.
            placeAutoComplete.Text = string.Empty;

            // WindowToken is null when the view is not attached to a window; hiding the keyboard
            // is then skipped.
            if (placeAutoComplete?.WindowToken != null)
            {
                ((InputMethodManager)GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(placeAutoComplete.WindowToken, HideSoftInputFlags.NotAlways);
            }

            placeAutoComplete.ClearFocus();

            var address = placeAdapter.GetItem(e.Position);
            // SelectPlace takes longitude first, then latitude, the reverse of LatLng's order.
            SelectPlace(address.Longitude, address.Latitude);
        }

        private void SelectPlace(double longitude, double latitude)
        {
            // Zooms to level 17 on the place; LatLng takes latitude first.
            map.Center(new LatLng(latitude, longitude), 17, true);

            placeMarker = map.AddMarker(new GeoCoordinate { Latitude = latitude, Longitude = longitude }, Resource.Drawable.ic_location_point);
        }

        public async void OnMapReady(GoogleMap googleMap)
        {
            this.map = googleMap;
            // Handlers are attached before the position request is awaited, so taps already work
            // while the start location loads.
            googleMap.Setup(enableLayer: true);
            googleMap.ApplyCustomLayer(isPremium);

            googleMap.MapClick += GoogleMap_MapClick;
            googleMap.MarkerClick += GoogleMap_MarkerClick;

            // Set the initial location
            var response = await (VellaTecApplication.Current.ExecuteCommandAsync(new GetPositionCommand()));
            // On success the map centres on the current position at zoom 17; on failure the error
            // code is reported and the map keeps its default view.
            if (response.Success)
            {
                googleMap.Center(response.Position, 17);
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }

        private void GoogleMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            // Only the search marker is handled. Tapping it removes it and replays a map tap at
            // its position, so a searched place can become the centre or the edge point.
            if (this.placeMarker != null && this.placeMarker.Id == e.Marker.Id)
            {
                var point = this.placeMarker.Position;
                this.placeMarker.Remove();
                this.placeMarker = null;
                GoogleMap_MapClick(sender, new GoogleMap.MapClickEventArgs(point));
            }
        }

        private void GoogleMap_MapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            // Any map tap first removes the search marker, even once the circle is complete.
            if (this.placeMarker != null)
            {
                this.placeMarker.Remove();
                this.placeMarker = null;
            }

            // First tap: set the centre and drop a plain marker. Second tap: set the edge point
            // and draw the circle. Later taps change neither point but still refresh the screen.
            if (circleCenterPoint == null)
            {
                circleCenterPoint = new GeoCoordinate { Latitude = e.Point.Latitude, Longitude = e.Point.Longitude };
                var markerOptions = new MarkerOptions();
                markerOptions.SetPosition(e.Point);
                // This centre marker is not kept in a field; it is removed only by map.Clear in
                // Cancel.
                map.AddMarker(markerOptions);

            }
            else if (circleCenterPoint != null && circleRadiusPoint == null)
            {
                circleRadiusPoint = new GeoCoordinate { Latitude = e.Point.Latitude, Longitude = e.Point.Longitude };

                map.Circle(circleCenterPoint, circleRadiusPoint, true);
            }

            // Updates the toast and buttons to match the state this tap produced.
            RefreshScreen();
        }

        public override void OnBackPressed()
        {
            // Once a centre exists, Back resets the selection and stays on this screen; it leaves
            // only when nothing has been chosen.
            if (circleCenterPoint != null)
            {
                Cancel(null, new EventArgs());
            }
            else
            {
                base.OnBackPressed();
            }
        }

        private void Cancel(object sender, EventArgs e)
        {
            // Clear removes every drawn item from the map, so the custom layer is applied again
            // right after.
            map.Clear();
            map.ApplyCustomLayer(isPremium);

            // Resetting both points returns to the first state, so the next tap sets a new centre.
            circleCenterPoint = null;
            circleRadiusPoint = null;
            RefreshScreen();
        }

        private void Save(object sender, EventArgs e)
        {
            // Save is shown only when both points exist, so the list always holds the centre first
            // and then the edge point.
            var list = new List<GeoCoordinate>
            {
                circleCenterPoint,
                circleRadiusPoint
            };

            Intent intent = new Intent(this, typeof(CreateWalkingActivity));
            intent.PutExtra("WalkingPoints", list);
            // The duration is sent as text: TimeSpan.FromHours(1).ToString() gives "01:00:00". The
            // mode is sent by its enum name.
            intent.PutExtra("WayDuration", TimeSpan.FromHours(1).ToString());
            intent.PutExtra("WayMode", wayMode.ToString());
            StartActivity(intent);
        }

        private void RefreshScreen()
        {
            // The three branches match the three selection states, and each shows its own hint
            // toast.
            if (circleCenterPoint == null)
            {
                Toast.MakeText(this, Resource.String.void_circle, ToastLength.Long).Show();

                btnCancel.Visibility = Android.Views.ViewStates.Gone;
                btnSave.Visibility = Android.Views.ViewStates.Gone;
            }
            else if (circleCenterPoint != null && circleRadiusPoint == null)
            {
                Toast.MakeText(this, Resource.String.radius_walk, ToastLength.Long).Show();

                btnCancel.Visibility = Android.Views.ViewStates.Visible;
                btnSave.Visibility = Android.Views.ViewStates.Gone;
            }
            else if (circleRadiusPoint != null)
            {
                // The ready toast shows only when first entering this state; Save then stays
                // visible, so further taps do not repeat it.
                if (btnSave.Visibility == Android.Views.ViewStates.Gone)
                {
                    Toast.MakeText(this, Resource.String.walk_ready, ToastLength.Long).Show();

                    btnCancel.Visibility = Android.Views.ViewStates.Visible;
                    btnSave.Visibility = Android.Views.ViewStates.Visible;

                }
            }
        }
        #endregion
    }
}
