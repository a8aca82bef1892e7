/*
 * Parameterless MediatR request answered with a ResetPlacePreferenceResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class ResetPlacePreferenceCommand : IRequest<ResetPlacePreferenceResponse>
    {
    }
}
