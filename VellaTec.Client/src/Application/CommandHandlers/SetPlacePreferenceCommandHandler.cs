/*
 * Looks up the place at the given coordinates through the place service and, when one is found,
 * stores it as the place preference marked as entered by hand.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class SetPlacePreferenceCommandHandler : IRequestHandler<SetPlacePreferenceCommand, SetPlacePreferenceResponse>
    {
        private readonly IMeltevelPlaceService placeService;
        private readonly IStorageService storageService;

        public SetPlacePreferenceCommandHandler(IMeltevelPlaceService placeService, IStorageService storageService)
        {
            this.placeService = placeService;
            this.storageService = storageService;
        }

        public async Task<SetPlacePreferenceResponse> Handle(SetPlacePreferenceCommand request, CancellationToken cancellationToken)
        {
            // Longitude is passed first, then latitude.
            var response = await placeService.GetPlaceAsync(request.Longitude, request.Latitude);
            if (response.Success)
            {
                // On failure the earlier preference is left untouched; IsManuallyEntered is always
                // true on this path.
                await storageService.SetPreferenceAsync("PREFERENCE_PLACE", new PlacePreference() { Place = response.Place, IsManuallyEntered = true });
            }
            // Only the success flag and error code are copied; the place itself is not returned to
            // the caller.
            return new SetPlacePreferenceResponse() { Success = response.Success, ErrorCode = response.ErrorCode };
        }
    }
}
