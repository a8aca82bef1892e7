/*
 * MediatR request for one Strava segment by its long id, answered with GetStravaSegmentResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetStravaSegmentCommand : IRequest<GetStravaSegmentResponse>
    {
        public GetStravaSegmentCommand(long segmentId)
        {
            SegmentId = segmentId;
        }

        public long SegmentId { get; }
    }
}
