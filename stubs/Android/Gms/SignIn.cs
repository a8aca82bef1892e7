// Stand-in for Google Play services sign-in (Android.Gms.Common, .Common.Apis, .Auth.Api, .Auth.Api.SignIn): the device's account, no Google server.
using System;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;
using Android.OS;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object { }

    public class SignInButton : Widget.FrameLayout
    {
        public SignInButton(Context context) : base(context) { }
    }
}

namespace Android.Gms.Common.Apis
{
    public class Api : Java.Lang.Object
    {
        public interface IApiOptionsHasOptions { }
    }

    public interface IResultCallback
    {
        void OnResult(Java.Lang.Object result);
    }

    public sealed class Statuses : Java.Lang.Object
    {
        internal Statuses(bool success) { IsSuccess = success; }
        public bool IsSuccess { get; }
    }

    // A result that arrives later, on the UI queue, as Play services answer.
    public class PendingResult : Java.Lang.Object
    {
        readonly Java.Lang.Object result;

        internal PendingResult(Java.Lang.Object result) { this.result = result; }

        public void SetResultCallback(IResultCallback callback) => ActivityHost.Post(() => callback.OnResult(result));
        public Java.Lang.Object Get() => result;
    }

    public class OptionalPendingResult : PendingResult
    {
        internal OptionalPendingResult(Java.Lang.Object result) : base(result) { }

        /// <summary>
        /// Always false in this stub, so callers must wait for the callback; in the real API it is
        /// true when a cached sign-in can be returned at once.
        /// </summary>
        public bool IsDone => false;
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        GoogleApiClient() { }

        public bool IsConnected { get; private set; }

        public void Connect() => IsConnected = true;
        public void Disconnect() => IsConnected = false;

        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        public class Builder : Java.Lang.Object
        {
            bool autoManage;

            public Builder(Context context) { }

            // Auto-managed: connected with the activity, which the stand-in does at once.
            public Builder EnableAutoManage(AndroidX.Fragment.App.FragmentActivity fragmentActivity, IOnConnectionFailedListener unresolvedConnectionFailedListener)
            {
                autoManage = true;
                return this;
            }

            /// <summary>
            /// The API and its options are dropped here; the real builder registers them with the
            /// client it builds.
            /// </summary>
            public Builder AddApi(Api api) => this;
            public Builder AddApi(Api api, Api.IApiOptionsHasOptions options) => this;

            public GoogleApiClient Build()
            {
                var client = new GoogleApiClient();
                if (autoManage) client.Connect();
                return client;
            }
        }
    }
}

namespace Android.Gms.Auth.Api
{
    public static class Auth
    {
        public static Common.Apis.Api GOOGLE_SIGN_IN_API { get; } = new Common.Apis.Api();
        public static IGoogleSignInApi GoogleSignInApi { get; } = new GoogleSignInApiImpl();
    }
}

namespace Android.Gms.Auth.Api.SignIn
{
    public interface IGoogleSignInApi
    {
        OptionalPendingResult SilentSignIn(GoogleApiClient client);
        Intent GetSignInIntent(GoogleApiClient client);
        GoogleSignInResult GetSignInResultFromIntent(Intent data);
        PendingResult SignOut(GoogleApiClient client);
    }

    sealed class GoogleSignInApiImpl : IGoogleSignInApi
    {
        // Nothing is remembered from an earlier sign-in, so the silent one always ends signed out.
        public OptionalPendingResult SilentSignIn(GoogleApiClient client) => new OptionalPendingResult(new GoogleSignInResult(null));
        public Intent GetSignInIntent(GoogleApiClient client) => new Intent(Application.Context, typeof(SignInHubActivity));
        public PendingResult SignOut(GoogleApiClient client) => new PendingResult(new Statuses(true));

        public GoogleSignInResult GetSignInResultFromIntent(Intent data)
        {
            var email = data?.GetStringExtra("email");
            return new GoogleSignInResult(email == null ? null : new GoogleSignInAccount(email, data.GetStringExtra("givenName")));
        }
    }

    // The account chooser: answers at once with the device's account, or cancelled when the device has none.
    public class SignInHubActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            var account = GoogleSignInAccount.DeviceAccount;
            if (account == null)
                SetResult(Result.Canceled);
            else
                SetResult(Result.Ok, new Intent().PutExtra("email", account.Email).PutExtra("givenName", account.GivenName));
            Finish();
        }
    }

    public class GoogleSignInOptions : Java.Lang.Object, Common.Apis.Api.IApiOptionsHasOptions
    {
        GoogleSignInOptions() { }

        public static GoogleSignInOptions DefaultSignIn { get; } = new GoogleSignInOptions();

        public class Builder : Java.Lang.Object
        {
            public Builder(GoogleSignInOptions googleSignInOptions) { }

            /// <summary>
            /// Requests are not recorded and Build ignores the options passed to the constructor,
            /// unlike the real builder, which copies them and adds each request.
            /// </summary>
            public Builder RequestEmail() => this;
            public Builder RequestServerAuthCode(string serverClientId) => this;
            public GoogleSignInOptions Build() => new GoogleSignInOptions();
        }
    }

    public class GoogleSignInResult : Java.Lang.Object
    {
        internal GoogleSignInResult(GoogleSignInAccount account) { SignInAccount = account; }

        public bool IsSuccess => SignInAccount != null;
        public GoogleSignInAccount SignInAccount { get; }
    }

    public class GoogleSignInAccount : Java.Lang.Object
    {
        public GoogleSignInAccount(string email, string givenName) { Email = email; GivenName = givenName; }

        // Device setting: the account the chooser answers with; null makes every sign-in fail (no account, or the user refuses).
        public static GoogleSignInAccount DeviceAccount { get; set; } = new GoogleSignInAccount("rider@example.com", "Rider");

        public string Email { get; }
        public string GivenName { get; }
        // The one-time code the app's server exchanges; the API replacement accepts "4/" + email.
        public string ServerAuthCode => "4/" + Email;
    }
}
