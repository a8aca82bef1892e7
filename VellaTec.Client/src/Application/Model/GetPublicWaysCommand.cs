/*
 * MediatR request for public ways, answered with GetPublicWaysResponse. It holds a WayMode, a
 * WayVisibility, a centre Location and a search radius in meters, all fixed at construction
 * because the properties are get-only.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetPublicWaysCommand : IRequest<GetPublicWaysResponse>
    {
        public GetPublicWaysCommand(WayMode wayMode, WayVisibility wayVisibility, GeoCoordinate location, double radiusInMeter)
        {
            WayMode = wayMode;
            WayVisibility = wayVisibility;
            Location = location;
            RadiusInMeter = radiusInMeter;
        }

        public WayMode WayMode { get; }
        public WayVisibility WayVisibility { get; }
        public GeoCoordinate Location { get; }
        public double RadiusInMeter { get; }
    }
}
