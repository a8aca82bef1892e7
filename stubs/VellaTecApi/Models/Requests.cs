// Replaces the backend's request contracts for the bodies the client sends as anonymous objects
using VellaTec.Client.Application.Model;

namespace VellaTecApi.Models
{
    public class DirectionRequest
    {
        public WayMode WayMode { get; set; }
        public List<GeoCoordinate> Points { get; set; }
        public DistanceUnit DistanceUnit { get; set; }
    }

    public class DeviceRequest
    {
        public string RegistrationId { get; set; }
        public string Handle { get; set; }
        public MobilePlatform Platform { get; set; }
    }

    // way/direction and way/walking
    public class CreateWayRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public GeoCoordinate StartLocation { get; set; }
        public List<DirectionStep> Steps { get; set; }
        public List<GeoCoordinate> Points { get; set; }
        public string EncodedPoints { get; set; }
        public double TotalDistance { get; set; }
        public string CronExpression { get; set; }
        public int Duration { get; set; }
        public WayMode WayMode { get; set; }
        public WayVisibility Visibility { get; set; }
        public int DepartureDistancePrivacy { get; set; }
        public int ArrivalDistancePrivacy { get; set; }
    }

    // PUT way: an info update (null leaves a field as it is) or, with member ids, a share.
    public class UpdateWayRequest
    {
        public int WayID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string CronExpression { get; set; }
        public int? Duration { get; set; }
        public WayVisibility? Visibility { get; set; }
        public int? DepartureDistancePrivacy { get; set; }
        public int? ArrivalDistancePrivacy { get; set; }
        public bool? IsActive { get; set; }
        public List<int> MemberRelationshipIds { get; set; }
    }

    // Strava's own snake_case names; the client id and secret are not checked.
    public class StravaTokenRequest
    {
        public string code { get; set; }
        public string refresh_token { get; set; }
        public string grant_type { get; set; }
    }
}
