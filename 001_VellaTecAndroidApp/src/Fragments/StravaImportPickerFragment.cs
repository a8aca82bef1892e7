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

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new StravaImportDialog(Activity, isPremium);
        }
    }
}
