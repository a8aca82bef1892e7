/*
 * A list of StravaRoute items that is itself the response, through ListResponseBase.
 */
namespace VellaTec.Client.Application.Model
{
    public class ListStravaRoutesResponse : ListResponseBase<StravaRoute>
    {
    }
}
