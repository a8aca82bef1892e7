/*
 * A list of WaySummary items that is itself the response, through ListResponseBase.
 */
namespace VellaTec.Client.Application.Model
{
    public class MyWaysResponse : ListResponseBase<WaySummary>
    {
    }
}
