/*
 * Result carrying a single GeoCoordinate Position plus the inherited status fields.
 */
namespace VellaTec.Client.Application.Model
{
    public class GetPositionResponse : ResponseBase
    {
        public GeoCoordinate Position { get; set; }
    }
}
