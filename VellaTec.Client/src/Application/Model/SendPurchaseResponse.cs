/*
 * Purchase-send result that adds a FromRestaure flag to the inherited status.
 */
namespace VellaTec.Client.Application.Model
{
    public class SendPurchaseResponse : ResponseBase
    {
        public bool FromRestaure { get; set; }
    }
}
