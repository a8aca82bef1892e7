/*
 * Asks for directions through a list of points for one way mode. Both values are set by the
 * constructor and are get-only, answered with DirectionsResponse.
 */
using System.Collections.Generic;
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class ComputeDirectionsCommand : IRequest<DirectionsResponse>
    {
        public ComputeDirectionsCommand(List<GeoCoordinate> points, WayMode mode)
        {
            Points = points;
            WayMode = mode;
        }

        public WayMode WayMode { get; }
        public List<GeoCoordinate> Points { get; }
    }
}
