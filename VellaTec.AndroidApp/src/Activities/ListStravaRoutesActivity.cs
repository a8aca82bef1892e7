/*
 * Draws the user's Strava routes on the map as coloured lines, each with start and stop markers,
 * and opens a direction when a line is tapped. LoadAsync first removes what an earlier load drew,
 * then fetches the routes with ListStravaRoutesCommand. It fills polylineRoutes with each drawn
 * line, keyed by the line's Id, and GoogleMap_PolylineClick looks up that dictionary to find the
 * tapped route. An auth-required failure opens the Strava auth intent. An empty list shows a toast
 * and goes back to main. Camera changes do nothing here.
 */
using Android.App;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Widget;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client.Application.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VellaTec.Client;
using Microsoft.AppCenter.Analytics;

namespace VellaTec.AndroidApp.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ListStravaRoutesActivity : StravaActivityBase
    {
        /// <summary>
        /// Key is the drawn Polyline's Id, which is what a click event reports, so a tap can be
        /// resolved back to both the line and its route; written by LoadAsync, read by
        /// GoogleMap_PolylineClick.
        /// </summary>
        protected readonly Dictionary<string, (Polyline Polyline, StravaRoute Route)> polylineRoutes;

        public ListStravaRoutesActivity()
        {
            this.polylineRoutes = new Dictionary<string, (Polyline Polyline, StravaRoute Route)>();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Analytics.TrackEvent("Load ListStravaRoutesActivity");

            // The mode picker is hidden because the mode handed on comes from each route itself in
            // GoogleMap_PolylineClick.
            btnCurrentMode.Visibility = Android.Views.ViewStates.Gone;
        }

        protected override async Task LoadAsync()
        {
            // Old markers and lines are removed and the dictionary emptied before fetching, so a
            // reload neither stacks new lines on old ones nor leaves stale Ids that a tap could
            // still resolve.
            ClearMarkers();
            foreach (var polyline in this.polylineRoutes)
            {
                polyline.Value.Polyline.Remove();
            }
            this.polylineRoutes.Clear();

            var response = await (VellaTecApplication.Current.ExecuteCommandAsync(new ListStravaRoutesCommand()));
            // Only the auth-required failure is handled here; any other response falls through to
            // the Count check.
            if (!response.Success && response.ErrorCode == ErrorCode.StravaAuthRequired)
            {
                OpenStravaAuthIntent();
                return;
            }

            if (response.Count == 0)
            {
                Toast.MakeText(this, Resource.String.no_Strava_routes, ToastLength.Long).Show();

                GoToMain();
                return;
            }

            var index = 0;
            foreach (var route in response)
            {
                // A route with no encoded summary line has nothing to draw; it is skipped without
                // using up a colour.
                if (string.IsNullOrEmpty(route.Map.SummaryPolyline))
                {
                    continue;
                }

                // Colours repeat in a cycle: with three colours in rideColors, the fourth drawn
                // route wraps back to index 0.
                if (index >= rideColors.Count)
                {
                    index = 0;
                }

                var points = GeoCoordinate.DecodePoints(route.Map.SummaryPolyline);
                var polyline = map.AddPolyline(points, true, rideColors[index]);
                this.polylineRoutes.Add(polyline.Id, (polyline, route));

                // Markers go into the shared markers list, which ClearMarkers empties at the start
                // of the next load.
                markers.Add(map.AddMarker(points.First(), Resource.Drawable.start));
                markers.Add(map.AddMarker(points.Last(), Resource.Drawable.stop));

                index += 1;
            }
        }

        protected override void Map_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
        }

        protected override void GoogleMap_PolylineClick(object sender, GoogleMap.PolylineClickEventArgs e)
        {
            // Lines with no entry in the dictionary, i.e. not drawn by the latest load, are
            // ignored.
            if (!this.polylineRoutes.ContainsKey(e.Polyline.Id))
            {
                return;
            }

            var route = this.polylineRoutes[e.Polyline.Id].Route;
            CreateDirection(route.Name, route.Mode, route.Map.SummaryPolyline, route.Distance);
        }
    }
}
