/*
 * Labels seven check boxes with day names, starting from the culture's first weekday, and checks
 * those in currentValue. When OK is tapped, it passes the checked weekday numbers, sorted, to
 * setAction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using VellaTec.Client.Extensions;

namespace VellaTec.AndroidApp.Dialogs
{
    /// <summary>
    /// The weekdays (0 = Sunday to 6) a way repeats on, listed from the culture's first day.
    /// </summary>
    public class RecurrenceDialog : Dialog
    {
        /// <summary>
        /// One id per box, in display order; index i pairs with days[i].
        /// </summary>
        static readonly int[] checkBoxIds =
        {
            Resource.Id.chkDay0, Resource.Id.chkDay1, Resource.Id.chkDay2, Resource.Id.chkDay3,
            Resource.Id.chkDay4, Resource.Id.chkDay5, Resource.Id.chkDay6
        };

        public RecurrenceDialog(Context context, List<int> currentValue, Action<List<int>> setAction, CultureInfo culture) : base(context)
        {
            SetContentView(Resource.Layout.dialog_recurrence);
            // Maps a box position to a weekday number. With Monday first (1), positions 0 to 6
            // give 1, 2, 3, 4, 5, 6, 0.
            var days = Enumerable.Range(0, 7).Select(i => (i + (int)culture.DateTimeFormat.FirstDayOfWeek) % 7).ToList();
            var names = culture.GetDayNames(days).ToList();
            var checkBoxes = checkBoxIds.Select(id => FindViewById<CheckBox>(id)).ToList();
            for (var i = 0; i < days.Count; i++)
            {
                checkBoxes[i].Text = names[i];
                checkBoxes[i].Checked = currentValue.Contains(days[i]);
            }

            FindViewById<Button>(Resource.Id.btnOk).Click += (s, e) =>
            {
                // The result is sorted by weekday number, not display order, so Sunday (0) leads
                // whatever the culture.
                setAction(days.Where((d, i) => checkBoxes[i].Checked).OrderBy(d => d).ToList());
                Dismiss();
            };
        }
    }
}
