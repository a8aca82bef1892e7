/*
 * A list of StravaActivity items that is itself the response, through ListResponseBase.
 */
namespace VellaTec.Client.Application.Model
{
    public class ListStravaActivitiesResponse : ListResponseBase<StravaActivity>
    {
    }
}
