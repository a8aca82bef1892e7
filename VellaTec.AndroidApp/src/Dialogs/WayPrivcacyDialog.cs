using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;

namespace VellaTec.AndroidApp.Dialogs
{
    /// <summary>
    /// How many metres of the way, after the departure and before the arrival, friends do not see.
    /// </summary>
    public class WayPrivcacyDialog : Dialog
    {
        static readonly int[] distances = { 0, 100, 200, 500, 1000 };

        public WayPrivcacyDialog(Context context, (int, int) privacyDistances, Action<(int, int)> setAction) : base(context)
        {
            SetContentView(Resource.Layout.dialog_way_privacy);
            var labels = distances.Select(d => d + " m").ToList();
            // A stored distance shows as the nearest choice below it.
            var departure = this.FillSpinner(context, Resource.Id.spinnerDeparturePrivacy, labels, distances.Count(d => d <= privacyDistances.Item1) - 1);
            var arrival = this.FillSpinner(context, Resource.Id.spinnerArrivalPrivacy, labels, distances.Count(d => d <= privacyDistances.Item2) - 1);
            FindViewById<Button>(Resource.Id.btnOk).Click += (s, e) =>
            {
                setAction((distances[departure.SelectedItemPosition], distances[arrival.SelectedItemPosition]));
                Dismiss();
            };
        }
    }
}
