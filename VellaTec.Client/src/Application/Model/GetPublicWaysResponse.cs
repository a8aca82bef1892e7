/*
 * A list of PublicWay items that is itself the response, through ListResponseBase.
 */
namespace VellaTec.Client.Application.Model
{
    public class GetPublicWaysResponse : ListResponseBase<PublicWay>
    {
    }
}
