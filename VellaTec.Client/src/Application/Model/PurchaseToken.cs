/*
 * Holds a purchase token value with its package name, subscription id, token type and the
 * FromRestaure flag.
 */
namespace VellaTec.Client.Application.Model
{
    public class PurchaseToken
    {
        public string PackageName { get; set; }
        public PurchaseTokenType Type { get; set; }
        public string SubscriptionId { get; set; }
        public string Value { get; set; }
        public bool FromRestaure { get; set; }
    }
}
