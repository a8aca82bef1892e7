/*
 * MediatR request carrying a device Handle string, answered with a RegisterDeviceResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class RegisterDeviceCommand : IRequest<RegisterDeviceResponse>
    {
        public RegisterDeviceCommand(string handle)
        {
            Handle = handle;
        }

        public string Handle { get; }
    }
}
