using System;
using Android.App;
using Android.BillingClient.Api;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using VellaTec.Client;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// The premium offer. A purchase from the store is kept, sent to the server and then read back
    /// through a token refresh.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class SubsriptionActivity : ActivityBase
    {
        const string SUBSCRIPTION_ID = "vellatec_premium";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Load SubsriptionActivity");
            SetContentView(Resource.Layout.activity_subscription);
            FindViewById<Button>(Resource.Id.btn_subscribe).Click += SubscribeButton_Click;
        }

        private async void SubscribeButton_Click(object sender, EventArgs e)
        {
            var purchase = await BillingClient.Create(this).LaunchBillingFlowAsync(this, SUBSCRIPTION_ID);
            if (!purchase.Purchased)
            {
                // Nothing was bought, so the account stays as it is.
                Toast.MakeText(this, Resource.String.subscription_not_completed, ToastLength.Long).Show();
                return;
            }

            SendPurchaseResponse response;
            ShowBusyIndicator();
            try
            {
                Analytics.TrackEvent("Subscribe");
                // Kept before sending: a send that fails is sent again at the next start.
                var token = new PurchaseToken { PackageName = PackageName, Type = PurchaseTokenType.Subscription, SubscriptionId = purchase.ProductId, Value = purchase.PurchaseToken };
                await VellaTecApplication.Current.ExecuteCommandAsync(new SavePurchaseCommand(token));
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new SendPurchaseCommand());
                if (response.Success)
                {
                    await VellaTecApplication.Current.ExecuteCommandAsync(new RefreshTokenCommand(true, response.FromRestaure));
                }
            }
            finally
            {
                HideBusyIndicator();
            }

            if (response.Success)
            {
                Toast.MakeText(this, Resource.String.subscription_done, ToastLength.Long).Show();
                // Screens read the premium flag when they are created, so all are rebuilt.
                GoToMain();
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }
    }
}
