// Replaces the backend's database and token store: everything lives in memory for one run
using System.Security.Cryptography;
using Newtonsoft.Json;
using VellaTec.Client.Application.Model;
using VellaTecApi.Models;

namespace VellaTecApi.Services
{
    public class Store
    {
        public const int TokenLifetimeSeconds = 24 * 3600;

        public readonly List<User> Users = new List<User>();
        public readonly Dictionary<string, (int UserId, long Expires)> Tokens = new Dictionary<string, (int, long)>();
        public readonly Dictionary<string, Device> Devices = new Dictionary<string, Device>();
        public readonly Dictionary<int, UserNotificationSettings> NotificationSettings = new Dictionary<int, UserNotificationSettings>();
        public readonly Dictionary<string, int> FriendRequests = new Dictionary<string, int>();
        public readonly List<Relationship> Relationships = new List<Relationship>();
        public readonly List<Way> Ways = new List<Way>();

        // Occurrence ids: one per (way, scheduled start); moves keep the id.
        public readonly Dictionary<(int WayId, DateTime Start), int> OccurrenceIds = new Dictionary<(int, DateTime), int>();
        public readonly Dictionary<int, (int WayId, DateTime Start)> Occurrences = new Dictionary<int, (int, DateTime)>();
        public readonly Dictionary<int, (DateTime Start, long TimeStamp)> MovedOccurrences = new Dictionary<int, (DateTime, long)>();
        public readonly HashSet<int> DeletedOccurrences = new HashSet<int>();

        public readonly List<Place> Gazetteer;
        public readonly StravaData Strava;
        public readonly Dictionary<string, int> StravaCodes = new Dictionary<string, int>();
        public readonly Dictionary<string, (int AthleteId, long Expires)> StravaTokens = new Dictionary<string, (int, long)>();
        public readonly Dictionary<string, int> StravaRefreshTokens = new Dictionary<string, int>();

        private int lastId;
        private long lastTimeStamp;

        public Store(IEnumerable<User> users, string dataFolder)
        {
            foreach (var user in users)
            {
                user.Id = NextId();
                Users.Add(user);
            }
            Gazetteer = JsonConvert.DeserializeObject<List<Place>>(File.ReadAllText(Path.Combine(dataFolder, "gazetteer.json")));
            Strava = JsonConvert.DeserializeObject<StravaData>(File.ReadAllText(Path.Combine(dataFolder, "strava.json")));
        }

        public int NextId() => ++lastId;

        // Unix milliseconds, always increasing, so each change gets its own stamp.
        public long NextTimeStamp() => lastTimeStamp = Math.Max(lastTimeStamp + 1, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());

        // Random and URL-safe.
        public static string NewToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).Replace('+', '-').Replace('/', '_');

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public static string Bearer(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") ? header.Substring(7) : null;
        }

        // The caller of a bearer token that exists and has not expired, else null.
        public User UserOf(HttpRequest request)
        {
            var token = Bearer(request);
            return token != null && Tokens.TryGetValue(token, out var t) && t.Expires > Now ? User(t.UserId) : null;
        }

        public User User(int id) => Users.FirstOrDefault(u => u.Id == id);

        public Relationship Relationship(int id) => Relationships.FirstOrDefault(r => r.Id == id);

        public bool AreFriends(int userA, int userB) => Relationships.Any(r => r.Has(userA) && r.Has(userB));

        public bool IsMember(Way way, int userId) => way.MemberRelationshipIds.Select(Relationship).Any(r => r != null && r.Has(userId) && r.Has(way.OwnerId));

        // Owner, members, anyone for public ways and friends for friends' ways.
        public bool CanRead(Way way, int userId) =>
            way.OwnerId == userId || IsMember(way, userId) || way.Visibility == WayVisibility.Public ||
            (way.Visibility == WayVisibility.Friends && AreFriends(way.OwnerId, userId));

        public int OccurrenceId(int wayId, DateTime start)
        {
            if (!OccurrenceIds.TryGetValue((wayId, start), out int id))
            {
                id = NextId();
                OccurrenceIds[(wayId, start)] = id;
                Occurrences[id] = (wayId, start);
            }
            return id;
        }

        public Place NearestPlace(GeoCoordinate location) => Gazetteer.OrderBy(p => Polyline.Distance(location, new GeoCoordinate(p.Lat, p.Lon))).First();
    }
}
