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
    /// Dialog fragment for a VisibilityDialog; it opens on the given visibility and passes the
    /// picked one to setAction.
    /// </summary>
    public class VisibilityPickerFragment : DialogFragment
    {
        public static readonly string TAG = "VisibilityPickerFragment";
        private readonly WayVisibility wayVisibility;
        private readonly Action<WayVisibility> setAction;
        
        public VisibilityPickerFragment(WayVisibility wayVisibility, Action<WayVisibility> setAction)
        {
            this.wayVisibility = wayVisibility;
            this.setAction = setAction;
        }

        // Android recreates a shown dialog fragment through this constructor after a rotation or a
        // restore; what the other constructor was given is gone, so that copy closes.
        public VisibilityPickerFragment()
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
            return new VisibilityDialog(Activity, wayVisibility, setAction);
        }
    }
}
