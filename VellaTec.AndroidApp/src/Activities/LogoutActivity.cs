/*
 * Signs out of Google and then ends the application session. OnStart shows the busy indicator,
 * connects a client, polls every 200 ms until it is connected and requests sign-out.
 * SignOutResultCallback then calls Logout, which runs LogoutCommand and restarts the app at
 * LoginActivity as a fresh task. The indicator shown in OnStart is hidden only at the end of
 * Logout.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Auth.Api;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.OS;
using AndroidX.AppCompat.App;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using System;
using System.Threading.Tasks;

namespace VellaTec.AndroidApp.Activities
{
    [Activity(Theme = "@style/SplashTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LogoutActivity : ActivityBase
    {
        private GoogleApiClient googleApiClient;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            googleApiClient = new GoogleApiClient.Builder(this)
                .AddApi(Auth.GOOGLE_SIGN_IN_API)
                .Build();
        }

        protected override async void OnStart()
        {
            base.OnStart();

            ShowBusyIndicator();

            googleApiClient.Connect();

            // The loop has no limit and keeps waiting for as long as the client is not connected.
            while (!googleApiClient.IsConnected)
            {
                await Task.Delay(200);
            }

            Auth.GoogleSignInApi.SignOut(googleApiClient).SetResultCallback(new SignOutResultCallback { Activity = this });
        }

        protected override void OnStop()
        {
            base.OnStop();

            if (googleApiClient.IsConnected)
            {
                googleApiClient.Disconnect();
            }
        }

        /// <summary>
        /// Runs once Google reports back on the sign-out, whatever the status, because the callback
        /// does not inspect the result.
        /// </summary>
        public async void Logout()
        {
            var command = new LogoutCommand();
            await VellaTecApplication.Current.ExecuteCommandAsync(command);

            Intent intent = new Intent(this, typeof(LoginActivity));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(intent);

            HideBusyIndicator();
        }
    }

    public class SignOutResultCallback : Java.Lang.Object, IResultCallback
    {
        public LogoutActivity Activity { get; set; }
        public void OnResult(Java.Lang.Object result)
        {
            Activity.Logout();
        }
    }
}
