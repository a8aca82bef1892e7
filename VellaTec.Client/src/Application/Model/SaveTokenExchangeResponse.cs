/*
 * Result of saving a token exchange, with only the inherited status fields.
 */
namespace VellaTec.Client.Application.Model
{
    public class SaveTokenExchangeResponse : ResponseBase
    {
    }
}
