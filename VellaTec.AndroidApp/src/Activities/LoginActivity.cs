/*
 * Signs the user in with Google and exchanges the server auth code for an application session.
 * OnCreate builds a client that asks for the email address and a server auth code for the
 * configured OAuth client id. OnStart tries a silent sign-in, handling a finished result at once
 * or through SignInResultCallback. The button starts the interactive flow, whose result arrives in
 * OnActivityResult. Both paths meet in HandleSignInResult: the signed flag lets one successful
 * result proceed, and that result authenticates, registers the device, sends purchases and opens
 * MainActivity as a fresh task.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using Microsoft.AppCenter.Analytics;
using System;

namespace VellaTec.AndroidApp.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : ActivityBase, GoogleApiClient.IOnConnectionFailedListener
    {
        /// <summary>
        /// Request code that OnActivityResult matches to pick out the result of the sign-in
        /// activity.
        /// </summary>
        const int RC_SIGN_IN = 9001;

        GoogleApiClient googleApiClient;
        SignInButton signInButton;
        /// <summary>
        /// Set while a successful result is being processed and cleared only when authentication
        /// fails, so a silent result and an interactive result are not both acted on.
        /// </summary>
        private bool signed;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.LoginActivity);

            signInButton = FindViewById<SignInButton>(Resource.Id.signInButton);
            signInButton.Click += SignInButton_Click;

            string webApplicationClientId = VellaTecApplication.Current.GetConfiguration().ApiGoogleOAuthClientId;

            GoogleSignInOptions signInOptions = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
                    .RequestEmail()
                    .RequestServerAuthCode(webApplicationClientId)
                    .Build();

            // EnableAutoManage ties the connection to this activity's lifecycle and reports
            // connection failures to OnConnectionFailed on this activity.
            googleApiClient = new GoogleApiClient.Builder(this)
                .EnableAutoManage(this, this)
                .AddApi(Auth.GOOGLE_SIGN_IN_API, signInOptions)
                .Build();
        }

        protected override void OnStart()
        {
            base.OnStart();
            var pendingResult = Auth.GoogleSignInApi.SilentSignIn(googleApiClient);
            if (pendingResult.IsDone)
            {
                GoogleSignInResult result = pendingResult.Get() as GoogleSignInResult;
                HandleSignInResult(result);
            }
            else
            {
                // The indicator stays up while the silent sign-in is pending; SignInResultCallback
                // hides it before passing the result on.
                ShowBusyIndicator();

                pendingResult.SetResultCallback(new SignInResultCallback { Activity = this });
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (googleApiClient.IsConnected)
            {
                googleApiClient.Disconnect();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // A sign-in under way keeps its flag and its indicator; a failed attempt clears the
            // flag itself, which allows a new sign-in.
            if (!signed)
                HideBusyIndicator();
        }

        public void OnConnectionFailed(ConnectionResult result)
        {
        }

        private void SignInButton_Click(object sender, EventArgs e)
        {
            Intent signInIntent = Auth.GoogleSignInApi.GetSignInIntent(googleApiClient);
            StartActivityForResult(signInIntent, RC_SIGN_IN);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == RC_SIGN_IN)
            {
                GoogleSignInResult result = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);
                HandleSignInResult(result);
            }
        }

        /// <summary>
        /// Static, so every LoginActivity instance shares one lock.
        /// </summary>
        static object lockSigned = new object();
        public async void HandleSignInResult(GoogleSignInResult result)
        {
            // The check outside the lock is only a quick exit; the second check inside the lock
            // ensures that just one caller sets signed and continues.
            if (result.IsSuccess && !signed)
            {
                lock(lockSigned)
                {
                    if(signed)
                    {
                        return;
                    }

                    signed = true;
                }

                Analytics.TrackEvent("SignIn");

                string serverAuthCode = result.SignInAccount.ServerAuthCode;

                AuthenticateResponse response;
                ShowBusyIndicator();
                try
                {
                    var authCommand = new GAuthenticateCommand(serverAuthCode);
                    response = await VellaTecApplication.Current.ExecuteCommandAsync(authCommand);
                }
                finally
                {
                    HideBusyIndicator();
                }

                // Reaching this check means the command returned; an exception from it would
                // already have left the method after the finally block.
                if (response.Success)
                {
                    var resources = Resources;
                    Toast.MakeText(this, resources.GetString(Resource.String.welcome) + " " + result.SignInAccount.GivenName + " !", ToastLength.Long).Show();

                    var deviceCommand = new UpdateDeviceCommand(MobilePlatform.Android);
                    await VellaTecApplication.Current.ExecuteCommandAsync(deviceCommand);

                    var purchaseCommand = new SendPurchaseCommand();
                    var purchaseResponse = await VellaTecApplication.Current.ExecuteCommandAsync(purchaseCommand);

                    if (purchaseResponse.Success)
                    {
                        //para o caso de haver um purchase na app store que ainda não foi processada
                        var refreshCommand = new RefreshTokenCommand(true, purchaseResponse.FromRestaure);
                        await VellaTecApplication.Current.ExecuteCommandAsync(refreshCommand);
                    }

                    Intent intent = new Intent(this, typeof(MainActivity));
                    // NewTask with ClearTask empties the current task, so MainActivity becomes its
                    // only activity and Back does not return to this screen.
                    intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    StartActivity(intent);
                }
                else
                {
                    // Clearing the flag lets a later silent or interactive result try again.
                    signed = false;

                    VellaTecApplication.Current.NotifyError(response.ErrorCode);
                }
            }
            else
            {
                //ATENÇÃO: Apenas para autenticação automática em testes
                var appInfo = PackageManager.GetApplicationInfo(this.PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
                // This branch runs for any unsuccessful result and also for a success that arrives
                // after signed is set. It reads a username and password from the package's
                // manifest meta-data and signs in with them only when both are non-empty after
                // trimming.
                var metaData = appInfo.MetaData;
                var testUser = metaData?.GetString("com.rentetro.vellatec.test.username")?.Trim();
                var testPwd = metaData?.GetString("com.rentetro.vellatec.test.password")?.Trim();
                if (!String.IsNullOrEmpty(testUser) && !String.IsNullOrEmpty(testPwd))
                {
                    var authCommand = new AuthenticateCommand(testUser, testPwd);
                    var authResponse = await VellaTecApplication.Current.ExecuteCommandAsync(authCommand);

                    // On failure nothing is shown and the user stays on the login screen.
                    if(authResponse.Success)
                    {
                        Intent intent = new Intent(this, typeof(MainActivity));
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                        StartActivity(intent);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Receives the pending silent sign-in result registered in OnStart. It hides the indicator
    /// shown there and forwards the result to HandleSignInResult; Activity must be set before the
    /// callback fires.
    /// </summary>
    public class SignInResultCallback : Java.Lang.Object, IResultCallback
    {
        public LoginActivity Activity { get; set; }
        public void OnResult(Java.Lang.Object result)
        {
            var signInResult = result as GoogleSignInResult;
            Activity.HideBusyIndicator();
            Activity.HandleSignInResult(signInResult);
        }
    }

}
