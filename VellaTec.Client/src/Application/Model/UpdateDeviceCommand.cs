/*
 * MediatR request carrying the device's MobilePlatform, which stays settable after construction,
 * answered with UpdateDeviceResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class UpdateDeviceCommand : IRequest<UpdateDeviceResponse>
    {
        public UpdateDeviceCommand(MobilePlatform platform)
        {
            Platform = platform;
        }

        public MobilePlatform Platform { get; set; }
    }
    
}
