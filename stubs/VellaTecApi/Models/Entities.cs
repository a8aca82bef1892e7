// Replaces the backend's database rows: users, devices, friendships, ways and gazetteer places, held in memory
using VellaTec.Client.Application.Model;

namespace VellaTecApi.Models
{
    public class User
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Twitter { get; set; }
        public string Facebook { get; set; }
        public string Instagram { get; set; }
        public bool IsPremium { get; set; }
        // Set by an accepted purchase; the next refresh turns it into IsPremium.
        public bool PurchaseAccepted { get; set; }
    }

    public class Device
    {
        public int UserId { get; set; }
        public string Handle { get; set; }
        public MobilePlatform Platform { get; set; }
    }

    public class Relationship
    {
        public int Id { get; set; }
        public int UserA { get; set; }
        public int UserB { get; set; }

        public bool Has(int userId) => UserA == userId || UserB == userId;

        public int Other(int userId) => UserA == userId ? UserB : UserA;
    }

    public class Way
    {
        public int Id { get; set; }
        public int OwnerId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public WayType Type { get; set; }
        public WayMode Mode { get; set; }
        public WayVisibility Visibility { get; set; }
        public string CronExpression { get; set; }
        public int Duration { get; set; }
        public bool IsActive { get; set; } = true;
        public int DepartureDistancePrivacy { get; set; }
        public int ArrivalDistancePrivacy { get; set; }
        // The given points: departure and steps, or a walking circle's centre and edge point.
        public List<GeoCoordinate> Points { get; set; }
        public string EncodedPoints { get; set; }
        // In metres.
        public double Distance { get; set; }
        public List<int> MemberRelationshipIds { get; set; } = new List<int>();
        public long TimeStamp { get; set; }
    }

    public class Place
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string CountryCode { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
    }
}
