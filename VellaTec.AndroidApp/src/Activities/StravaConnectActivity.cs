using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using VellaTec.AndroidApp.Fragments;
using VellaTec.Client;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// Connects Strava: its authorization page opens in the browser, which comes back here through
    /// REDIRECT_URI with the code. The code is kept; the first Strava call exchanges it.
    /// NoHistory drops the screen left for the browser, so the redirect's screen is the only one.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Exported = true, NoHistory = true)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "vellatec", DataHost = "strava")]
    public class StravaConnectActivity : ActivityBase
    {
        const string REDIRECT_URI = "vellatec://strava";
        const string AUTHORIZE_URL = "https://www.strava.com/oauth/authorize?client_id=YOUR_STRAVA_CLIENT_ID&response_type=code&approval_prompt=auto&scope=read,read_all,activity:read&redirect_uri=";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Load StravaConnectActivity");
            SetContentView(Resource.Layout.activity_strava_connect);

            FindViewById<Button>(Resource.Id.btn_strava_connect).Click += (sender, e) =>
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(AUTHORIZE_URL + System.Uri.EscapeDataString(REDIRECT_URI))));
            };
            FindViewById<Button>(Resource.Id.btn_strava_disconnect).Click += DisconnectButton_Click;

            // Opened by the redirect: a refusal carries an error instead of a code.
            var code = Intent.Data?.GetQueryParameter("code");
            if (!string.IsNullOrEmpty(code))
            {
                SaveCode(code);
            }
        }

        private async void SaveCode(string code)
        {
            var response = await VellaTecApplication.Current.ExecuteCommandAsync(new SaveTokenExchangeCommand(new TokenExchange(code, TokenExchangeType.Strava)));
            if (response.Success)
            {
                Toast.MakeText(this, Resource.String.strava_connected, ToastLength.Long).Show();
                new StravaImportPickerFragment(isPremium).Show(SupportFragmentManager, StravaImportPickerFragment.TAG);
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }

        private async void DisconnectButton_Click(object sender, EventArgs e)
        {
            var response = await VellaTecApplication.Current.ExecuteCommandAsync(new DeleteTokenExchangeCommand(TokenExchangeType.Strava));
            if (response.Success)
            {
                Toast.MakeText(this, Resource.String.strava_disconnected, ToastLength.Long).Show();
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }
    }
}
