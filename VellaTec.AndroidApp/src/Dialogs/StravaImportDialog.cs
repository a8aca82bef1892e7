/*
 * Wires four buttons, each opening one Strava list or explore screen and closing the dialog. The
 * explore button is hidden for non-subscribers.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using VellaTec.AndroidApp.Activities;

namespace VellaTec.AndroidApp.Dialogs
{
    /// <summary>
    /// Picks what to import from Strava; exploring segments is offered to subscribers only.
    /// </summary>
    public class StravaImportDialog : Dialog
    {
        public StravaImportDialog(Context context, bool isPremium) : base(context)
        {
            SetContentView(Resource.Layout.dialog_strava_import);
            // The order of these calls does not matter; each only attaches one click handler.
            Open(context, Resource.Id.btnStravaTrainings, typeof(ListStravaTrainingsActivity));
            Open(context, Resource.Id.btnStravaRoutes, typeof(ListStravaRoutesActivity));
            Open(context, Resource.Id.btnStravaStarSegments, typeof(ListStravaStarSegmentsActivity));
            Open(context, Resource.Id.btnStravaExplore, typeof(ExploreStravaSegmentsActivity));
            // Gone removes the button from the layout, so it can no longer be tapped; its handler
            // stays attached.
            FindViewById<Button>(Resource.Id.btnStravaExplore).Visibility = isPremium ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// The activity is started from the passed context, not the dialog, and the dialog is
        /// dismissed after it.
        /// </summary>
        void Open(Context context, int buttonId, Type activity)
        {
            FindViewById<Button>(buttonId).Click += (s, e) =>
            {
                context.StartActivity(new Intent(context, activity));
                Dismiss();
            };
        }
    }
}
