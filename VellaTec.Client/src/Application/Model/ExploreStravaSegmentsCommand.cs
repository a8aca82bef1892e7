/*
 * Request carrying a way mode and map bounds, both get-only, answered with an
 * ExploreStravaSegmentsResponse by its handler.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class ExploreStravaSegmentsCommand : IRequest<ExploreStravaSegmentsResponse>
    {
        public ExploreStravaSegmentsCommand(WayMode wayMode, Bounds bounds)
        {
            WayMode = wayMode;
            Bounds = bounds;
        }

        public WayMode WayMode { get; }
        public Bounds Bounds { get; }
    }
}
