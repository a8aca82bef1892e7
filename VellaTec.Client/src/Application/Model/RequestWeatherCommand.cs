/*
 * MediatR request for the weather at one PlaceSummary, answered directly with a WeatherPlace.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class RequestWeatherCommand : IRequest<WeatherPlace>
    {
        public RequestWeatherCommand(PlaceSummary place)
        {
            Place = place;
        }

        public PlaceSummary Place { get; }
    }
}
