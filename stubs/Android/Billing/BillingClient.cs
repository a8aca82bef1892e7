// Stand-in for Google Play billing: answers unpaid unless a test's own call sets it paid; no store is asked.
using System;
using System.Threading.Tasks;

namespace Android.BillingClient.Api
{
    public class BillingClient
    {
        static bool paid;

        BillingClient() { }

        public static BillingClient Create(Android.Content.Context context) => new BillingClient();

        // Test switch; nothing but a test calls it.
        public static void SetPaid(bool paid) => BillingClient.paid = paid;

        public Task<BillingResult> LaunchBillingFlowAsync(Android.App.Activity activity, string productId) =>
            Task.FromResult(new BillingResult(productId, paid ? Guid.NewGuid().ToString("N") : null));
    }

    public class BillingResult
    {
        internal BillingResult(string productId, string purchaseToken) { ProductId = productId; PurchaseToken = purchaseToken; }

        public bool Purchased => PurchaseToken != null;
        public string PurchaseToken { get; }
        public string ProductId { get; }
    }
}
