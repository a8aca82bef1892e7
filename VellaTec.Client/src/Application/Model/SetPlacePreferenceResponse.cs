/*
 * Result of setting the place preference, with only the inherited success flag and error code.
 */
namespace VellaTec.Client.Application.Model
{
    public class SetPlacePreferenceResponse : ResponseBase
    {
    }
}
