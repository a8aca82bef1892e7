using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using VellaTec.AndroidApp.Dialogs;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using System;

namespace VellaTec.AndroidApp.Fragments
{
    /// <summary>
    /// Dialog fragment for privacy distances, given as a pair ordered (departure, arrival).
    /// </summary>
    public class WayPrivcacyPickerFragment : DialogFragment
    {
        public static readonly string TAG = "WayPrivcacyPickerFragment";
        /// <summary>
        /// Item1 is the departure distance and Item2 the arrival distance, the order
        /// WayDetailsFragment uses for both reading and writing.
        /// </summary>
        private readonly (int, int) privacyDistances;
        private readonly Action<(int, int)> setAction;

        public WayPrivcacyPickerFragment((int, int) privacyDistances, Action<(int, int)> setAction)
        {
            this.privacyDistances = privacyDistances;
            this.setAction = setAction;
        }

        // Android recreates a shown dialog fragment through this constructor after a rotation or a
        // restore; what the other constructor was given is gone, so that copy closes.
        public WayPrivcacyPickerFragment()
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
            return new WayPrivcacyDialog(Activity, privacyDistances, setAction);
        }
    }
}
