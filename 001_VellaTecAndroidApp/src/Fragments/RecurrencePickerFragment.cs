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

        public override Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
        {
            // setAction is handed to the dialog, which reports the chosen weekdays through it.
            var dlg = new RecurrenceDialog(Activity, this.currentValue, setAction, culture);
            return dlg;
        }
    }
}
