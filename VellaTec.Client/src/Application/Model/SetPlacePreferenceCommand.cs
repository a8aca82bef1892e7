/*
 * MediatR request that sets a place preference from coordinates. The constructor takes longitude
 * first, the reverse of GeoCoordinate's (latitude, longitude).
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class SetPlacePreferenceCommand : IRequest<SetPlacePreferenceResponse>
    {
        public SetPlacePreferenceCommand(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        public double Longitude { get; }
        public double Latitude { get; }
    }
}
