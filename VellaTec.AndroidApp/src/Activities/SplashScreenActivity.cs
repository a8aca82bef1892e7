/*
 * Launcher splash screen that starts a background startup routine each time it resumes. The
 * routine registers notification channels, then asks the client application whether a user is
 * connected. Without a connected user it opens the login screen. Otherwise it runs a purchase
 * send, then a token refresh fed by that result, then a device update, in that order, before
 * opening the main activity as a fresh task. NoHistory keeps the splash out of the back stack.
 */
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using VellaTec.AndroidApp.Activities;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using System;
using System.Text;
using System.Threading.Tasks;

namespace VellaTec.AndroidApp.Activities
{
    [Activity(Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true, Icon = "@drawable/icon")]
    public class SplashScreenActivity : AppCompatActivity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Initializes Xamarin.Essentials with this activity so its platform APIs can be used
            // by later code.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Startup is queued on the thread pool so the awaited commands do not block the UI
            // thread inside OnResume, which runs again whenever the activity returns to the
            // foreground.
            Task task = new Task(() => { Startup(); });
            task.Start();
        }

        private async void Startup()
        {
            CreateNotificationChannel();

            if ((await VellaTecApplication.Current.ExecuteCommandAsync(new IsUserConnectedCommand())).IsConnected == false)
            {
                StartActivity(typeof(LoginActivity));            
            }
            else
            {
                var restoreResult = await VellaTecApplication.Current.ExecuteCommandAsync(new SendPurchaseCommand());

                // The token refresh takes the purchase send's success and its FromRestaure flag,
                // so the purchase step must complete first.
                await VellaTecApplication.Current.ExecuteCommandAsync(new RefreshTokenCommand(restoreResult.Success, restoreResult.FromRestaure));

                await VellaTecApplication.Current.ExecuteCommandAsync(new UpdateDeviceCommand(MobilePlatform.Android));

                Intent intent = new Intent(this, typeof(MainActivity));
                // NewTask with ClearTask empties the existing task, so the main activity becomes
                // its root and Back does not return to earlier screens.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            }
        }

        private void CreateNotificationChannel()
        {
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // Any failure while registering channels is swallowed, so startup still goes on to the
            // user check.
            try
            {
                Android.App.NotificationManager notificationManager = (Android.App.NotificationManager)GetSystemService(NotificationService);

                // These ids are the keys that notifications must name to post into each channel,
                // and the titles and descriptions come from localized string resources.
                AddChannel(notificationManager, "WayBadConditionNotification", Resources.GetString(Resource.String.way_bad_condition_notification_channel_title), Resources.GetString(Resource.String.way_bad_condition_notification_channel_description));
                AddChannel(notificationManager, "OccurrenceStartingNotification", Resources.GetString(Resource.String.occurrence_starting_notification_channel_title), Resources.GetString(Resource.String.occurrence_starting_notification_channel_description));
                AddChannel(notificationManager, "DailyNotification", Resources.GetString(Resource.String.daily_notification_channel_title), Resources.GetString(Resource.String.daily_notification_channel_description));
            }
            catch
            {
            }
        }

        private void AddChannel(NotificationManager notificationManager, string channelId, string channelTitle, string channelDescription)
        {
            // Every channel uses default importance, and re-creating an existing id updates its
            // name and description rather than adding another channel.
            var channel = new NotificationChannel(channelId, channelTitle, NotificationImportance.Default)
            {
                Description = channelDescription
            };

            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
