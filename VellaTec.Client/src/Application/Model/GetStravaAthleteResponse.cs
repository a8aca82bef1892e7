/*
 * Strava athlete result carrying only the integer Id plus the inherited status.
 */
namespace VellaTec.Client.Application.Model
{
    public class GetStravaAthleteResponse : ResponseBase
    {
        public int Id { get; set; }
    }
}
