/*
 * Provider types; the name becomes the suffix of the exchange token's secure storage key.
 */
namespace VellaTec.Client.Application.Model
{
    public enum TokenExchangeType
    {
        Strava
    }
}
