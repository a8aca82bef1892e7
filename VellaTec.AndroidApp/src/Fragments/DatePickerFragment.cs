using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using System;
using Android.Widget;
using VellaTec.Client;

namespace VellaTec.AndroidApp.Fragments
{
    /// <summary>
    /// Date picker dialog fragment; it keeps the starting date and the callback to run once a date
    /// is picked.
    /// </summary>
    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        public static readonly string TAG = "DatePickerFragment";
        private readonly DateTime currentValue;
        /// <summary>
        /// Defaults to an empty delegate, but the constructor overwrites it with the caller's
        /// action, even when that is null.
        /// </summary>
        private readonly Action<DateTime> dateSelectedHandler = delegate { };

        public DatePickerFragment(DateTime currentValue, Action<DateTime> onDateSelected)
        {
            this.currentValue = currentValue;            
            dateSelectedHandler = onDateSelected;
        }

        // Android recreates a shown dialog fragment through this constructor after a rotation or a
        // restore; what the other constructor was given is gone, so that copy closes.
        public DatePickerFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (savedInstanceState != null)
            {
                ShowsDialog = false;
                Dismiss();
            }
        }

        // The picker's month is 0-based.
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new DatePickerDialog(Activity, this, currentValue.Year, currentValue.Month - 1, currentValue.Day);
        }

        // The time of day of currentValue is kept.
        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            dateSelectedHandler(new DateTime(year, month + 1, dayOfMonth, currentValue.Hour, currentValue.Minute, 0));
        }
    }
}
