/*
 * Occurrence update result with a long TimeStamp and the updated WayOccurrenceDetails.
 */
namespace VellaTec.Client.Application.Model
{
    public class UpdateOccurrenceResponse : ResponseBase
    {
        public long TimeStamp { get; set; }
        public WayOccurrenceDetails OccurrenceUpdated { get; set; }
    }
}
