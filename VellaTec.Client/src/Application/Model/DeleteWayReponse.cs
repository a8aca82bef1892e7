/*
 * Result of deleting a way, with only the inherited success flag and error code.
 */
namespace VellaTec.Client.Application.Model
{
    public class DeleteWayReponse : ResponseBase
    {
    }
}
