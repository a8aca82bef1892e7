using System;
using System.Collections.Generic;
using System.Globalization;
using VellaTec.AndroidApp.Dialogs;

namespace VellaTec.AndroidApp.Fragments
{
    /// <summary>
    /// Hosts RecurrenceDialog. The current weekday list and the callback are kept in fields and
    /// passed to each dialog this fragment creates.
    /// </summary>
    public class RecurrencePickerFragment : AndroidX.Fragment.App.DialogFragment
    {
        public static readonly string TAG = "RecurrencePickerFragment";
        readonly Action<List<int>> setAction;
        readonly List<int> currentValue;
        readonly CultureInfo culture;

        public RecurrencePickerFragment(List<int> currentValue, Action<List<int>> setAction, CultureInfo culture)
        {
            this.currentValue = currentValue;
            this.setAction = setAction;
            this.culture = culture;
        }

        // Android recreates a shown dialog fragment through this constructor after a rotation or a
        // restore; what the other constructor was given is gone, so that copy closes.
        public RecurrencePickerFragment()
        {
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (savedInstanceState != null)
            {
                ShowsDialog = false;
                Dismiss();
            }
        }

        public override Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
        {
            // setAction is handed to the dialog, which reports the chosen weekdays through it.
            var dlg = new RecurrenceDialog(Activity, this.currentValue, setAction, culture);
            return dlg;
        }
    }
}
