/*
 * Shows Strava segments for the part of the map currently on screen, but only to premium users;
 * other users are sent to the subscription screen instead of getting the layout. Every camera
 * change calls the inherited LoadAsync. GetSegmentsAsync supplies the base class's segment query:
 * it turns the visible map region into Bounds and sends it with the inherited currentMode through
 * an ExploreStravaSegmentsCommand.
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
using AndroidX.ViewPager.Widget;
using VellaTec.AndroidApp.Adapters;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using Google.Android.Material.FloatingActionButton;
using Microsoft.AppCenter.Analytics;
using System;
using System.Threading.Tasks;

namespace VellaTec.AndroidApp.Activities
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ExploreStravaSegmentsActivity : StravaSegmentActivityBase
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Analytics.TrackEvent("Load ExploreStravaSegmentsActivity");
        }

        /// <summary>
        /// Because this is async void, the base layout is set only after the premium check returns.
        /// For non-premium users base.SetContentView is never called and SubsriptionActivity is
        /// started instead.
        /// </summary>
        protected override async void SetContentView()
        {
            var isPremium = await VellaTecApplication.Current.IsPremiumAsync();
            if (!isPremium)
            {
                Intent intent = new Intent(this, typeof(SubsriptionActivity));
                StartActivity(intent);
            }
            else
            {
                base.SetContentView();
            }
        }

        /// <summary>
        /// Each camera move triggers a full reload, so panning or zooming refreshes the segments
        /// for the new view.
        /// </summary>
        protected override async void Map_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            await LoadAsync();
        }

        protected override async Task<IStravaSegmentResponseBase> GetSegmentsAsync()
        {
            // The south-west and north-east corners of the visible region become the two
            // GeoCoordinates of Bounds, in that order.
            var latLngBounds = map.Projection.VisibleRegion.LatLngBounds;
            var bounds = new Bounds(
                    new GeoCoordinate(latLngBounds.Southwest.Latitude, latLngBounds.Southwest.Longitude),
                    new GeoCoordinate(latLngBounds.Northeast.Latitude, latLngBounds.Northeast.Longitude));

            var result = await VellaTecApplication.Current.ExecuteCommandAsync<ExploreStravaSegmentsResponse>(
                new ExploreStravaSegmentsCommand(currentMode, bounds));

            return result;
        }
    }
}
