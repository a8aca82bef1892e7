/*
 * A MediatR handler that returns the localization service's position reply unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class GetPositionCommandHandler : IRequestHandler<GetPositionCommand, GetPositionResponse>
    {
        private readonly ILocalizationService localizationService;

        public GetPositionCommandHandler(ILocalizationService localizationService)
        {
            this.localizationService = localizationService;
        }

        public async Task<GetPositionResponse> Handle(GetPositionCommand request, CancellationToken cancellationToken)
        {
            // Nothing is stored; GetPlaceCommandHandler calls the same service directly rather
            // than through this handler.
            return await localizationService.GetPositionAsync();
        }
    }
}
