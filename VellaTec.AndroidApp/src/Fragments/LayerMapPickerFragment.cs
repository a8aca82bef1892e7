using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using VellaTec.AndroidApp.Dialogs;
using VellaTec.Client;
using System;

namespace VellaTec.AndroidApp.Fragments
{
    /// <summary>
    /// Dialog fragment for a LayerMapDialog; the premium flag is passed through, and setAction
    /// takes no value.
    /// </summary>
    public class LayerMapPickerFragment : DialogFragment
    {
        public static readonly string TAG = "LayerMapPickerFragment";
        private bool isPremium;
        private Action setAction;
        public LayerMapPickerFragment(bool isPremium, Action setAction)
        {
            this.isPremium = isPremium;
            this.setAction = setAction;
        }

        // Android recreates a shown dialog fragment through this constructor after a rotation or a
        // restore; what the other constructor was given is gone, so that copy closes.
        public LayerMapPickerFragment()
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

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new LayerMapDialog(Activity, setAction, isPremium);
        }
    }
}
