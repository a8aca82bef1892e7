/*
 * Serves as a common base for the app's activities. On creation it applies the theme to the
 * activity and to the app's current context, builds a non-cancelable busy dialog from a layout,
 * and reads the premium flag once for subclasses. Resources are routed through a language
 * extension, so the culture lookups use that same resource object. Subclasses show and hide the
 * busy dialog around their work, and call GoToMain to restart at the main activity.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using VellaTec.AndroidApp.Dialogs;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client;
using Xamarin.Essentials;

namespace VellaTec.AndroidApp.Activities
{
    public abstract class ActivityBase : AppCompatActivity, IMeltevelActivity
    {
        /// <summary>
        /// Created in OnCreate, so it is null before then and the ?. calls below do nothing.
        /// </summary>
        Android.App.AlertDialog busyDialog;
        protected bool isPremium;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetTheme();
            MeltevelApp.CurrentContext.SetTheme();

            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
            var busyBuilder = new Android.App.AlertDialog.Builder(this);
            busyBuilder.SetCancelable(false);
            busyBuilder.SetView(Resource.Layout.BusyDialogLayout);
            busyDialog = busyBuilder.Create();
            // Waits for the async premium check and keeps the value for the activity's lifetime.
            isPremium = VellaTecApplication.Current.IsPremiumAsync().Result;
        }

        public override Android.Content.Res.Resources Resources
        {
            get
            {
                // Every resource lookup goes through SetLanguageResources.
                return this.SetLanguageResources();
            }
        }

        public System.Globalization.CultureInfo CurrentCulture
        {
            get { return ContextExtensions.GetCurrentCulture(Resources); }
        }

        public void ShowBusyIndicator()
        {
            try
            {
                busyDialog?.Show();
            }
            catch
            {
                // Already shown/closed
            }
        }
        public void HideBusyIndicator()
        {
            try
            {
                busyDialog?.Dismiss();
            }
            catch
            {
                // Already shown/closed
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Xamarin.Essentials gets the result first so its pending permission requests
            // complete, then the base activity handles it.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public void GoToMain()
        {
            var intent = new Android.Content.Intent(this, typeof(MainActivity));
            // ClearTask with NewTask empties the back stack, so Back cannot return to earlier
            // screens.
            intent.SetFlags(Android.Content.ActivityFlags.ClearTask | Android.Content.ActivityFlags.NewTask);
            this.StartActivity(intent);
        }

    }
}
