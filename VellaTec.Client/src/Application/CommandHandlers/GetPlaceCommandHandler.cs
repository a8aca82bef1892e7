/*
 * A MediatR handler that answers GetPlaceCommand from the PREFERENCE_PLACE preference when it
 * holds a place. Otherwise it asks the localization service for a position and the place service
 * for the place there.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    /// <summary>
    /// The stored place preference wins; without one, the place comes from the device position.
    /// </summary>
    public class GetPlaceCommandHandler : IRequestHandler<GetPlaceCommand, GetPlaceResponse>
    {
        private readonly IStorageService storageService;
        private readonly ILocalizationService localizationService;
        private readonly IMeltevelPlaceService placeService;

        public GetPlaceCommandHandler(IStorageService storageService, ILocalizationService localizationService, IMeltevelPlaceService placeService)
        {
            this.storageService = storageService;
            this.localizationService = localizationService;
            this.placeService = placeService;
        }

        public async Task<GetPlaceResponse> Handle(GetPlaceCommand request, CancellationToken cancellationToken)
        {
            var preference = await storageService.GetPreferenceAsync<PlacePreference>("PREFERENCE_PLACE");
            // A missing preference and a preference whose Place is null both fall through to the
            // position lookup.
            if (preference?.Place != null)
            {
                // No place-service call is made for a stored place.
                return new GetPlaceResponse() { Place = preference.Place };
            }

            var position = await localizationService.GetPositionAsync();
            if (!position.Success)
            {
                // The position's error code is passed on, so a location failure reaches the caller
                // with that code.
                return new GetPlaceResponse() { Success = false, ErrorCode = position.ErrorCode };
            }
            // Longitude goes first, as in the place preference command.
            return await placeService.GetPlaceAsync(position.Position.Longitude, position.Position.Latitude);
        }
    }
}
