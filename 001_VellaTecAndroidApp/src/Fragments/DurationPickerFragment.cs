using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using VellaTec.AndroidApp.Dialogs;
using VellaTec.Client;
using System;

namespace VellaTec.AndroidApp.Fragments
{
    /// <summary>
    /// Dialog fragment that shows a DurationDialog seeded with the current duration; the picked
    /// TimeSpan goes to setAction.
    /// </summary>
    public class DurationPickerFragment : DialogFragment
    {
        public static readonly string TAG = "DurationPickerFragment";
        private readonly Action<TimeSpan> setAction;
        private readonly TimeSpan currentValue;
        public DurationPickerFragment(TimeSpan currentValue, Action<TimeSpan> setAction)
        {
            this.currentValue = currentValue;
            this.setAction = setAction;
        }

        /// <summary>
        /// The dialog is built from constructor fields, so on recreation the state comes from this
        /// instance, not from the bundle.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new DurationDialog(Activity, currentValue, setAction);
        }
    }
}
