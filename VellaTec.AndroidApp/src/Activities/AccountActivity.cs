/*
 * Loads the signed-in user's account into four text boxes and saves edits back. OnCreate binds the
 * boxes and the Save button, then starts LoadAccount, which fills the boxes from a
 * GetAccountCommand response. The Save handler sends the four current texts in an
 * UpdateAccountCommand. It then shows a toast on success or passes the error code to the
 * application's error notifier. Both commands run while the busy indicator is showing.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using Microsoft.AppCenter.Analytics;
using System;

namespace VellaTec.AndroidApp.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class AccountActivity : ActivityBase
    {
        private EditText txtUsername;
        private EditText txtTwitter;
        private EditText txtFacebook;
        private EditText txtInstagram;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Analytics.TrackEvent("Load AccountActivity");

            SetContentView(Resource.Layout.AccountActivity);

            txtUsername = FindViewById<EditText>(Resource.Id.txtUsername);
            txtTwitter = FindViewById<EditText>(Resource.Id.txtTwitter);
            txtFacebook = FindViewById<EditText>(Resource.Id.txtFacebook);
            txtInstagram = FindViewById<EditText>(Resource.Id.txtInstagram);

            var btnSave = FindViewById<Button>(Resource.Id.btnSave);
            btnSave.Click += BtnSave_Click;

            // The boxes must be bound before this call, because LoadAccount writes to them when
            // its await resumes.
            LoadAccount();
        }

        private async void LoadAccount()
        {
            ShowBusyIndicator();

            try
            {
                var command = new GetAccountCommand();
                var response = await VellaTecApplication.Current.ExecuteCommandAsync(command);

                txtUsername.Text = response.Username;
                txtTwitter.Text = response.Twitter;
                txtFacebook.Text = response.Facebook;
                txtInstagram.Text = response.Instagram;
            }
            finally
            {
                // The finally block hides the indicator even when the command throws; the
                // exception then still escapes this async void method.
                HideBusyIndicator();
            }
        }

        private async void BtnSave_Click(object sender, EventArgs e)
        {
            ShowBusyIndicator();

            // The response is read only after the finally block, so if the command throws, the
            // success check below is never reached.
            UpdateAccountResponse response;

            try
            {
                Analytics.TrackEvent("Update Account");

                var command = new UpdateAccountCommand(txtUsername.Text, txtTwitter.Text, txtFacebook.Text, txtInstagram.Text);
                response = await VellaTecApplication.Current.ExecuteCommandAsync(command);
            }
            finally
            {
                HideBusyIndicator();
            }

            if (response.Success)
            {
                Toast.MakeText(this, Resource.String.account_updated, ToastLength.Long).Show();
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }
    }
}
