/*
 * Way update result with a long TimeStamp and the updated WayDetails.
 */
namespace VellaTec.Client.Application.Model
{
    public class UpdateWayResponse : ResponseBase
    {
        public long TimeStamp { get; set; }
        public WayDetails WayUpdated { get; set; }
    }
}
