/*
 * Draws the user's recorded Strava activities on the map as coloured lines with start and stop
 * markers, and opens a direction when one is tapped. Each load removes the previous lines and
 * markers, then fetches the activities with ListStravaActivitiesCommand. It records each drawn
 * line in polylineActivities under the line's Id, and the polyline click handler uses that
 * dictionary to find the tapped activity. An auth-required failure opens the Strava auth intent.
 * An empty result shows the no-routes toast and goes back to main.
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
    public class ListStravaTrainingsActivity : StravaActivityBase
    {
        /// <summary>
        /// Links each drawn line's Id to that line and its source activity; cleared and refilled on
        /// each LoadAsync, used on line taps.
        /// </summary>
        protected readonly Dictionary<string, (Polyline Polyline, StravaActivity Activity)> polylineActivities;

        public ListStravaTrainingsActivity()
        {
            this.polylineActivities = new Dictionary<string, (Polyline Polyline, StravaActivity Activity)>();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Analytics.TrackEvent("Load ListStravaTrainingsActivity");

            // The mode picker is hidden; the mode passed on comes from the tapped activity.
            btnCurrentMode.Visibility = Android.Views.ViewStates.Gone;
        }

        protected override async Task LoadAsync()
        {
            // Clearing first keeps a repeat load from leaving duplicate lines and markers, and
            // drops Ids from earlier loads from the lookup.
            ClearMarkers();
            foreach (var polyline in this.polylineActivities)
            {
                polyline.Value.Polyline.Remove();
            }
            this.polylineActivities.Clear();

            var response = await (VellaTecApplication.Current.ExecuteCommandAsync(new ListStravaActivitiesCommand()));
            // Only the auth-required failure is handled; other responses go on to the Count check.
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
            foreach (var activity in response)
            {
                // Activities without an encoded summary line, for example ones with no map, are
                // skipped and do not advance the colour index.
                if (string.IsNullOrEmpty(activity.Map.SummaryPolyline))
                {
                    continue;
                }

                // Wraps the colour index: with four colours, the fifth drawn activity reuses
                // rideColors[0].
                if (index >= rideColors.Count)
                {
                    index = 0;
                }

                // The decoded points draw the line; the first point gets the start marker and the
                // last point the stop marker.
                var points = GeoCoordinate.DecodePoints(activity.Map.SummaryPolyline);
                var polyline = map.AddPolyline(points, true, rideColors[index]);
                this.polylineActivities.Add(polyline.Id, (polyline, activity));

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
            // A tapped line not found in the dictionary is ignored.
            if (!this.polylineActivities.ContainsKey(e.Polyline.Id))
            {
                return;
            }

            var activity = this.polylineActivities[e.Polyline.Id].Activity;
            // Passes the activity's name, mode, encoded summary line and distance on to build a
            // direction.
            CreateDirection(activity.Name, activity.Mode, activity.Map.SummaryPolyline, activity.Distance);
        }
    }
}
