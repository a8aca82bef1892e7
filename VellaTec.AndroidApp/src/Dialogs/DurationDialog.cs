/*
 * Shows two spinners, hours 0–23 and minutes 0–59, preset from the current value. When OK is
 * tapped, it hands the picked duration to setAction; closing the dialog any other way sets
 * nothing.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;

namespace VellaTec.AndroidApp.Dialogs
{
    /// <summary>
    /// Hours and minutes of a way, under a day.
    /// </summary>
    public class DurationDialog : Dialog
    {
        public DurationDialog(Context context, TimeSpan currentValue, Action<TimeSpan> setAction) : base(context)
        {
            SetContentView(Resource.Layout.dialog_duration);
            // Each item's position equals the number it shows, so Hours selects directly; Hours is
            // the component without days, so 25 h shows 1.
            var hours = this.FillSpinner(context, Resource.Id.spinnerHours, Enumerable.Range(0, 24).Select(h => h.ToString()).ToList(), currentValue.Hours);
            var minutes = this.FillSpinner(context, Resource.Id.spinnerMinutes, Enumerable.Range(0, 60).Select(m => m.ToString()).ToList(), currentValue.Minutes);
            FindViewById<Button>(Resource.Id.btnOk).Click += (s, e) =>
            {
                // Seconds always become zero; positions 1 and 30 give 01:30:00.
                setAction(new TimeSpan(hours.SelectedItemPosition, minutes.SelectedItemPosition, 0));
                Dismiss();
            };
        }
    }
}
