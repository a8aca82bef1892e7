/*
 * Passes a weather request for a place straight to the weather service and returns its forecast as
 * the reply.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class RequestWeatherCommandHandler : IRequestHandler<RequestWeatherCommand, WeatherPlace>
    {
        private readonly IMeltevelWeatherService weatherService;

        public RequestWeatherCommandHandler(IMeltevelWeatherService weatherService)
        {
            this.weatherService = weatherService;
        }

        public async Task<WeatherPlace> Handle(RequestWeatherCommand request, CancellationToken cancellationToken)
        {
            // Only the place id and country code are sent; a null Place throws before any call is
            // made.
            return await weatherService.RequestWeatherAsync(request.Place.PlaceID, request.Place.CountryCode);
        }
    }
}
