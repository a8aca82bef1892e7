/*
 * Kinds of purchase token; Subscription is the only one declared.
 */
namespace VellaTec.Client.Application.Model
{
    public enum PurchaseTokenType
    {
        Subscription
    }
}
