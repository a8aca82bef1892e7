/*
 * Result of deleting a token exchange, with only the inherited success flag and error code.
 */
namespace VellaTec.Client.Application.Model
{
    public class DeleteTokenExchangeResponse : ResponseBase
    {
    }
}
