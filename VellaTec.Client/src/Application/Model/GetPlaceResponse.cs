/*
 * Result carrying one PlaceSummary with the inherited success flag and error code.
 */
namespace VellaTec.Client.Application.Model
{
    public class GetPlaceResponse : ResponseBase
    {
        public PlaceSummary Place { get; set; }
    }
}
