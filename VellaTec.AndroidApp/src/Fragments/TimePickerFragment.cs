using System;

using AndroidX.Fragment.App;

using Android.OS;
using Android.App;
using Android.Util;
using Android.Content;
using Android.Widget;
using Android.Locations;
using Android.Runtime;

using Xamarin.Essentials;

using MediatR;

using VellaTec.AndroidApp.Extensions;
using VellaTec.AndroidApp.Adapters;
using System.Globalization;

using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace VellaTec.AndroidApp.Fragments
{
    /// <summary>
    /// Dialog that lets the user pick a time of day. It starts from currentValue and passes the
    /// selection to the handler given in the constructor.
    /// </summary>
    public class TimePickerFragment
    : DialogFragment
    , TimePickerDialog.IOnTimeSetListener
    {
        #region Fields

        public static readonly string TAG = "TimePickerFragment";

        private readonly DateTime currentValue;

        /// <summary>
        /// The no-op default is replaced by the constructor argument. If a null argument is passed,
        /// it is stored as null.
        /// </summary>
        private readonly Action<DateTime> timeSelectedHandler = (_) => { };

        private readonly CultureInfo cultureInfo;

        #endregion

        #region Constructors

        public TimePickerFragment(DateTime currentValue, Action<DateTime> onTimeSelected, CultureInfo cultureInfo)
        {
            this.currentValue = currentValue;
            this.timeSelectedHandler = onTimeSelected;
            this.cultureInfo = cultureInfo;
        }

        // Android recreates a shown dialog fragment through this constructor after a rotation or a
        // restore; what the other constructor was given is gone, so that copy closes.
        public TimePickerFragment()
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

        #endregion

        // A culture whose short time shows AM/PM gets the 12-hour picker.
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new TimePickerDialog(Activity, this, currentValue.Hour, currentValue.Minute, !cultureInfo.DateTimeFormat.ShortTimePattern.Contains("tt"));
        }

        // The date part of currentValue is kept.
        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            timeSelectedHandler(new DateTime(currentValue.Year, currentValue.Month, currentValue.Day, hourOfDay, minute, 0));
        }
    }
}
