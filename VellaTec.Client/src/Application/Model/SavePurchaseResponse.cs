/*
 * Result of saving a purchase, with only the inherited success flag and error code.
 */
namespace VellaTec.Client.Application.Model
{
    public class SavePurchaseResponse : ResponseBase
    {
    }
}
