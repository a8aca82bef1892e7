using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using VellaTec.AndroidApp.Dialogs;
using VellaTec.Client;

namespace VellaTec.AndroidApp.Fragments
{
    /// <summary>
    /// Dialog fragment for a StravaImportDialog; only the premium flag is passed to it.
    /// </summary>
    public class StravaImportPickerFragment : DialogFragment
    {
        public static readonly string TAG = "StravaImportPickerFragment";
        private bool isPremium;

        public StravaImportPickerFragment(bool isPremium)
        {
            this.isPremium = isPremium;
        }

        // Android recreates a shown dialog fragment through this constructor after a rotation or a
        // restore; what the other constructor was given is gone, so that copy closes.
        public StravaImportPickerFragment()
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
            return new StravaImportDialog(Activity, isPremium);
        }
    }
}
