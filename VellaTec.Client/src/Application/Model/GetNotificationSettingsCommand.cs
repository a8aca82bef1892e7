/*
 * Parameterless request whose handler answers with a GetNotificationSettingsResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetNotificationSettingsCommand : IRequest<GetNotificationSettingsResponse>
    {
        public GetNotificationSettingsCommand()
        {
        }
    }
}
