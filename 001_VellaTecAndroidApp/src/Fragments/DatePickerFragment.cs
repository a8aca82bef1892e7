using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using System;
using Android.Widget;
using VellaTec.Client.Helpers;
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
        private readonly Action<DateTime> timeSelectedHandler = delegate { };

        public DatePickerFragment(DateTime currentValue, Action<DateTime> onTimeSelected)
        {
            this.currentValue = currentValue;            
            timeSelectedHandler = onTimeSelected;
        }

    }
}
