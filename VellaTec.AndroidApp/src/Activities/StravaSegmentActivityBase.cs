/*
 * Implements LoadAsync for the segment screens. Each load asks the subclass for segments, removes
 * every drawn polyline, and draws the new set, recording each polyline's Id against its segment. A
 * tap looks that record up and starts a new direction with the segment's name, points and
 * distance. An auth error opens the Strava connect screen, and other errors are reported by code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// Draws the segments GetSegmentsAsync returns; a tapped one becomes a new direction in the
    /// current mode.
    /// </summary>
    public abstract class StravaSegmentActivityBase : StravaActivityBase
    {
        /// <summary>
        /// Key is the map polyline Id.
        /// </summary>
        readonly Dictionary<string, (Polyline Polyline, StravaSegment Segment)> polylineSegments = new Dictionary<string, (Polyline Polyline, StravaSegment Segment)>();

        /// <summary>
        /// Called on every load: when the map is ready, on a mode change and on each camera move.
        /// </summary>
        protected abstract Task<IStravaSegmentResponseBase> GetSegmentsAsync();

        /// <summary>
        /// The segments of a failed load stay shown.
        /// </summary>
        protected override async Task LoadAsync()
        {
            var response = await GetSegmentsAsync();
            if (!response.Success)
            {
                if (response.ErrorCode == ErrorCode.StravaAuthRequired)
                    OpenStravaAuthIntent();
                else
                    VellaTecApplication.Current.NotifyError(response.ErrorCode);
                return;
            }

            foreach (var item in polylineSegments.Values)
            {
                item.Polyline.Remove();
            }
            // Cleared with the lines, so the lookup holds only polylines now on the map.
            polylineSegments.Clear();

            var index = 0;
            foreach (var segment in response.Segments)
            {
                // Colours cycle: with three colours, segments 0 to 4 get colours 0, 1, 2, 0, 1.
                var polyline = map.AddPolyline(GeoCoordinate.DecodePoints(segment.Points), true, rideColors[index++ % rideColors.Count]);
                polylineSegments.Add(polyline.Id, (polyline, segment));
            }
        }

        protected override void GoogleMap_PolylineClick(object sender, GoogleMap.PolylineClickEventArgs e)
        {
            // Taps on polylines not drawn by this class are ignored.
            if (!polylineSegments.ContainsKey(e.Polyline.Id))
            {
                return;
            }

            var segment = polylineSegments[e.Polyline.Id].Segment;
            // Uses the mode chosen now, not the one active when the segment was loaded.
            CreateDirection(segment.Name, currentMode, segment.Points, segment.Distance);
        }
    }
}
