using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Google.Android.Material.FloatingActionButton;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// Map screen of the Strava imports: shows what LoadAsync loads in ride colours, and turns a
    /// picked item into a new direction.
    /// </summary>
    public abstract class StravaActivityBase : ActivityBase, IOnMapReadyCallback
    {
        protected GoogleMap map;
        protected readonly List<Marker> markers = new List<Marker>();
        protected List<int> rideColors;
        protected WayMode currentMode = WayMode.Bike;
        protected FloatingActionButton btnCurrentMode;
        FloatingActionButton btnBike;
        FloatingActionButton btnWalking;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The dark map gets fewer colours, as on the public rides screen.
            rideColors = this.IsDarkTheme()
                ? new List<int> { Color.Red, Color.Magenta, Color.OrangeRed }
                : new List<int> { Color.Black, Color.Red, Color.BlueViolet, Color.OrangeRed, Color.Blue, Color.DarkSeaGreen };

            SetContentView();
        }

        /// <summary>
        /// The map with the mode menu; the mode button opens the menu, a mode reloads.
        /// </summary>
        protected virtual void SetContentView()
        {
            SetContentView(Resource.Layout.activity_strava_map);
            ((SupportMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.map)).GetMapAsync(this);

            btnCurrentMode = FindViewById<FloatingActionButton>(Resource.Id.btnCurrentMode);
            btnBike = FindViewById<FloatingActionButton>(Resource.Id.btnBike);
            btnWalking = FindViewById<FloatingActionButton>(Resource.Id.btnWalking);
            btnCurrentMode.Click += (s, e) => ShowModeMenu(true);
            btnBike.Click += (s, e) => ChangeMode(WayMode.Bike, Resource.Drawable.baseline_pedal_bike_24);
            btnWalking.Click += (s, e) => ChangeMode(WayMode.Walking, Resource.Drawable.baseline_directions_walk_24);
        }

        void ShowModeMenu(bool open)
        {
            btnCurrentMode.Visibility = open ? ViewStates.Gone : ViewStates.Visible;
            btnBike.Visibility = open ? ViewStates.Visible : ViewStates.Gone;
            btnWalking.Visibility = open ? ViewStates.Visible : ViewStates.Gone;
        }

        async void ChangeMode(WayMode mode, int imageResourceId)
        {
            currentMode = mode;
            btnCurrentMode.SetImageResource(imageResourceId);
            ShowModeMenu(false);
            await LoadAsync();
        }

        protected abstract Task LoadAsync();

        /// <summary>
        /// Reloads for the area now shown.
        /// </summary>
        protected virtual async void Map_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            await LoadAsync();
        }

        protected abstract void GoogleMap_PolylineClick(object sender, GoogleMap.PolylineClickEventArgs e);

        /// <summary>
        /// Starts around the device's position when it is known.
        /// </summary>
        public async void OnMapReady(GoogleMap googleMap)
        {
            map = googleMap;
            map.Setup();
            map.ApplyCustomLayer(isPremium);
            map.PolylineClick += GoogleMap_PolylineClick;

            var response = await VellaTecApplication.Current.ExecuteCommandAsync(new GetPositionCommand());
            if (response.Success)
            {
                map.Center(response.Position, 12);
            }

            // After the first load, so the first Strava call is not made twice at once.
            await LoadAsync();
            map.CameraChange += Map_CameraChange;
        }

        protected void ClearMarkers()
        {
            markers.ForEach(marker => marker.Remove());
            markers.Clear();
        }

        /// <summary>
        /// Strava is connected from its own screen, which comes back once access is granted.
        /// </summary>
        protected void OpenStravaAuthIntent()
        {
            StartActivity(new Intent(this, typeof(StravaConnectActivity)));
        }

        /// <summary>
        /// Strava gives no duration: the new way lasts an hour, as a new walk does, until changed.
        /// </summary>
        protected void CreateDirection(string name, WayMode mode, string encodedPoints, double distance)
        {
            StartActivity(new Intent(this, typeof(CreateDirectionActivity)).PutDirectionExtras(name, mode, encodedPoints, distance, TimeSpan.FromHours(1)));
        }
    }
}
