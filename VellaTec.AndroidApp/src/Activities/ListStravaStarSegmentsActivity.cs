/*
 * Shows the user's starred Strava segments as a list of names with pull-to-refresh. Tapping a name
 * fetches that segment's details and opens a direction along its line. SetContentView sets up this
 * screen's own layout, and the data loads once from OnCreate and again on every swipe refresh. The
 * last response is kept in a field so a tapped list position can be turned back into its segment.
 * An auth failure goes to main and opens the Strava auth intent, and an empty list shows a toast
 * and goes to main. Map camera and line events do nothing here.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Gms.Maps;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client.Application.Model;
using System;
using System.Linq;
using System.Threading.Tasks;
using VellaTec.Client;
using Microsoft.AppCenter.Analytics;

namespace VellaTec.AndroidApp.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ListStravaStarSegmentsActivity : StravaActivityBase
    {
        private ListView segmentList;
        private AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout swipeRefreshLayout;
        /// <summary>
        /// Latest segment list. The adapter is built from it in the same order, so a list position
        /// is also an index into this response. Replaced on each LoadAsync.
        /// </summary>
        private ListStravaStarSegmentsResponse response;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Analytics.TrackEvent("Load ListStravaStarSegmentsActivity");

            // The first load is awaited here, right after base setup, so the list fills as soon as
            // the screen opens.
            await LoadAsync();
        }

        protected override void SetContentView()
        {
            SetContentView(Resource.Layout.activity_stara_list_segments);

            this.segmentList = FindViewById<ListView>(Resource.Id.segment_list);
            // Both handlers are wired when the layout is set, so taps and refreshes need no
            // further setup.
            this.segmentList.ItemClick += SegmentList_ItemClick;

            this.swipeRefreshLayout = FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(Resource.Id.swipe_refresh_layout);
            this.swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
        }

        private async void SegmentList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ShowBusyIndicator();

            // e.Position indexes the stored response directly; this relies on the adapter being
            // built from this same response in order.
            var segment = this.response[e.Position];

            // The listed segment carries no usable line here, so a second request by segment Id
            // fetches it along with its mode.
            var segmentResponse = await (VellaTecApplication.Current.ExecuteCommandAsync(new GetStravaSegmentCommand(segment.Id)));
            if (segmentResponse.Success)
            {
                // If the fetched segment has no map or an empty line, or the request failed,
                // nothing opens; the busy indicator is still hidden below.
                if (!string.IsNullOrEmpty(segmentResponse.Map?.Polyline))
                {
                    this.CreateDirection(segment.Name, segmentResponse.Mode, segmentResponse.Map.Polyline, segment.Distance);
                }
            }

            HideBusyIndicator();
        }

        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            // A swipe reruns the full load, which replaces both the stored response and the
            // adapter.
            await this.LoadAsync();
        }

        protected override async Task LoadAsync()
        {
            // The busy indicator covers only the request; it is hidden before the response is
            // checked, so every path below starts with it off.
            ShowBusyIndicator();
            this.response = await (VellaTecApplication.Current.ExecuteCommandAsync(new ListStravaStarSegmentsCommand()));
            HideBusyIndicator();

            if (!response.Success && response.ErrorCode == ErrorCode.StravaAuthRequired)
            {
                // Unlike the map lists, this screen goes to main before opening the auth intent,
                // so it does not stay behind showing an empty list.
                GoToMain();
                OpenStravaAuthIntent();
                return;
            }

            if (response.Count == 0)
            {
                Toast.MakeText(this, Resource.String.no_Strava_routes, ToastLength.Long).Show();

                GoToMain();
                return;
            }

            // Only names are shown, with a platform spinner item layout; the adapter is rebuilt
            // from scratch on every successful load.
            segmentList.Adapter = new ArrayAdapter<string>(this, Resource.Layout.support_simple_spinner_dropdown_item, response.Select(item => item.Name).ToArray());
            // Stops the pull-to-refresh spinner once the new list is in place.
            this.swipeRefreshLayout.Refreshing = false;
        }

        protected override void GoogleMap_PolylineClick(object sender, GoogleMap.PolylineClickEventArgs e)
        {
        }

        protected override void Map_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
        }
    }
}
