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

        // Android recreates a shown dialog fragment through this constructor after a rotation or a
        // restore; what the other constructor was given is gone, so that copy closes.
        public DurationPickerFragment()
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

        /// <summary>
        /// The dialog is built from constructor fields; a copy recreated from the bundle closes
        /// before it builds one.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new DurationDialog(Activity, currentValue, setAction);
        }
    }
}
