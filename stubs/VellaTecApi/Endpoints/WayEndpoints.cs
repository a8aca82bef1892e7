// Replaces the backend's way endpoints: direction and walking ways, sharing, public ways around a point
using VellaTec.Client.Application.Model;
using VellaTecApi.Models;
using VellaTecApi.Services;

namespace VellaTecApi.Endpoints
{
    public static class WayEndpoints
    {
        public static void MapWays(this WebApplication app, Store store)
        {
            app.MapPost("/api/v1/way/direction", Reply.Authed(store, async (context, user) =>
            {
                var request = await Reply.ReadAsync<CreateWayRequest>(context);
                var points = new[] { request.StartLocation }.Concat(request.Steps?.Select(s => s.Location) ?? Enumerable.Empty<GeoCoordinate>()).Where(p => p != null).ToList();
                if (points.Count == 0)
                    points = GeoCoordinate.DecodePoints(request.EncodedPoints);
                if (points.Count == 0)
                    return Reply.Error(nameof(ErrorCode.DirectionNotAvailable));
                // Back within 100 m of the departure: a round trip.
                var type = points.Count > 1 && Polyline.Distance(points[0], points[^1]) < 100 ? WayType.Roundtrip : WayType.OneWay;
                var encodedPoints = string.IsNullOrEmpty(request.EncodedPoints) ? Polyline.Encode(points) : request.EncodedPoints;
                return Create(store, user, request, type, points, encodedPoints, request.TotalDistance > 0 ? request.TotalDistance : Polyline.Length(points));
            }));

            // Points are the circle's centre and a point on it.
            app.MapPost("/api/v1/way/walking", Reply.Authed(store, async (context, user) =>
            {
                var request = await Reply.ReadAsync<CreateWayRequest>(context);
                if (request.Points == null || request.Points.Count < 2)
                    return Reply.Error(nameof(ErrorCode.BAD_REQUEST));
                var radius = Polyline.Distance(request.Points[0], request.Points[1]);
                var circle = Enumerable.Range(0, 25).Select(i => request.Points[0].GetPointFromCircle(radius, (Bearing)(i * 15 % 360)));
                return Create(store, user, request, WayType.Walking, request.Points, Polyline.Encode(circle), 2 * Math.PI * radius);
            }));

            app.MapGet("/api/v1/way", Reply.Authed(store, async (context, user) =>
            {
                var way = store.Ways.FirstOrDefault(w => w.Id == Reply.Int(context, "id"));
                if (way == null || !store.CanRead(way, user.Id))
                    return Reply.Error(nameof(ErrorCode.WayNotFound));
                return Reply.Json(new WayDetails
                {
                    UserID = way.OwnerId,
                    TimeStamp = way.TimeStamp,
                    Name = way.Name,
                    Description = way.Description,
                    Type = way.Type,
                    Mode = way.Mode,
                    Visibility = way.Visibility,
                    EncodedPoints = EncodedPoints(way, user.Id),
                    CronExpression = way.CronExpression,
                    IsRecurrent = Cron.Parse(way.CronExpression).IsRecurrent,
                    IsActive = way.IsActive,
                    Duration = way.Duration,
                    DepartureDistancePrivacy = way.DepartureDistancePrivacy,
                    ArrivalDistancePrivacy = way.ArrivalDistancePrivacy,
                    MemberRelationshipIds = way.MemberRelationshipIds
                });
            }));

            app.MapGet("/api/v1/way/my", Reply.Authed(store, async (context, user) =>
            {
                var ways = new MyWaysResponse();
                ways.AddRange(store.Ways.Where(w => w.OwnerId == user.Id).Select(w => Summary(w, w.EncodedPoints)));
                return Reply.Json(ways);
            }));

            // Public ways of anyone, or friends' ways shared with friends, with a point within the radius.
            app.MapGet("/api/v1/way/public", Reply.Authed(store, async (context, user) =>
            {
                var mode = Reply.Enum<WayMode>(context, "mode");
                var visibility = Reply.Enum<WayVisibility>(context, "visibility");
                var location = new GeoCoordinate(Reply.Number(context, "latitude"), Reply.Number(context, "longitude"));
                var radius = Reply.Number(context, "radiusInMeter");
                var ways = new GetPublicWaysResponse();
                ways.AddRange(store.Ways
                    .Where(w => w.Mode == mode && w.Visibility == visibility && (visibility == WayVisibility.Public || (visibility == WayVisibility.Friends && store.AreFriends(w.OwnerId, user.Id))))
                    .Where(w => GeoCoordinate.DecodePoints(w.EncodedPoints).Any(p => Polyline.Distance(p, location) <= radius))
                    .Select(w => new PublicWay { WayID = w.Id, PartitionID = w.OwnerId, EncodedPoints = EncodedPoints(w, user.Id) }));
                return Reply.Json(ways);
            }));

            // An info update, or a share when member ids come (they replace the members).
            app.MapPut("/api/v1/way", Reply.Authed(store, async (context, user) =>
            {
                var request = await Reply.ReadAsync<UpdateWayRequest>(context);
                var way = store.Ways.FirstOrDefault(w => w.Id == request.WayID);
                if (way == null)
                    return Reply.Error(nameof(ErrorCode.WayNotFound));
                if (way.OwnerId != user.Id)
                    return Reply.Error(nameof(ErrorCode.WayNotFoundForAccount));
                if (request.MemberRelationshipIds != null)
                {
                    way.MemberRelationshipIds = request.MemberRelationshipIds.Distinct().Where(id => store.Relationship(id)?.Has(user.Id) == true).ToList();
                }
                else
                {
                    if (request.CronExpression != null && Cron.Parse(request.CronExpression) == null)
                        return Reply.Error(nameof(ErrorCode.WAY_CRON_INVALID));
                    way.Name = request.Name ?? way.Name;
                    way.Description = request.Description ?? way.Description;
                    way.CronExpression = request.CronExpression ?? way.CronExpression;
                    way.Duration = request.Duration ?? way.Duration;
                    way.Visibility = request.Visibility ?? way.Visibility;
                    way.DepartureDistancePrivacy = request.DepartureDistancePrivacy ?? way.DepartureDistancePrivacy;
                    way.ArrivalDistancePrivacy = request.ArrivalDistancePrivacy ?? way.ArrivalDistancePrivacy;
                    way.IsActive = request.IsActive ?? way.IsActive;
                }
                way.TimeStamp = store.NextTimeStamp();
                return Reply.Json(new UpdateWayResponse { TimeStamp = way.TimeStamp });
            }));

            app.MapDelete("/api/v1/way", Reply.Authed(store, async (context, user) =>
            {
                var way = store.Ways.FirstOrDefault(w => w.Id == Reply.Int(context, "id"));
                if (way == null)
                    return Reply.Error(nameof(ErrorCode.WayNotFound));
                if (way.OwnerId != user.Id)
                    return Reply.Error(nameof(ErrorCode.NotAuthorizedForWayToDelete));
                store.Ways.Remove(way);
                return Reply.Json(new DeleteWayReponse());
            }));

            // A member leaves: the relationships that brought the caller in are taken out.
            app.MapPost("/api/v1/way/unfollow", Reply.Authed(store, async (context, user) =>
            {
                var wayId = (await Reply.ReadAsync<UnfollowWayCommand>(context)).WayID;
                var way = store.Ways.FirstOrDefault(w => w.Id == wayId);
                if (way == null || !store.IsMember(way, user.Id))
                    return Reply.Error(nameof(ErrorCode.WayNotFound));
                way.MemberRelationshipIds.RemoveAll(id => store.Relationship(id)?.Has(user.Id) == true);
                way.TimeStamp = store.NextTimeStamp();
                return Reply.Json(new UnfollowWayResponse());
            }));
        }

        private static IResult Create(Store store, User user, CreateWayRequest request, WayType type, List<GeoCoordinate> points, string encodedPoints, double distance)
        {
            if (Cron.Parse(request.CronExpression) == null)
                return Reply.Error(nameof(ErrorCode.WAY_CRON_INVALID));
            var way = new Way
            {
                Id = store.NextId(),
                OwnerId = user.Id,
                Name = request.Name,
                Description = request.Description,
                Type = type,
                Mode = request.WayMode,
                Visibility = request.Visibility,
                CronExpression = request.CronExpression,
                Duration = request.Duration,
                DepartureDistancePrivacy = request.DepartureDistancePrivacy,
                ArrivalDistancePrivacy = request.ArrivalDistancePrivacy,
                Points = points,
                EncodedPoints = encodedPoints,
                Distance = distance,
                TimeStamp = store.NextTimeStamp()
            };
            store.Ways.Add(way);
            return Reply.Json(new CreateWayResponse { WayID = way.Id });
        }

        public static WaySummary Summary(Way way, string encodedPoints) => new WaySummary
        {
            WayID = way.Id,
            Name = way.Name,
            Type = way.Type,
            Mode = way.Mode,
            IsRecurrent = Cron.Parse(way.CronExpression).IsRecurrent,
            Distance = new Distance { MetricValue = way.Distance, ImperialValue = way.Distance / 1609.344 },
            EncodedPoints = encodedPoints
        };

        // Others do not see the first and last metres the owner keeps private.
        private static string EncodedPoints(Way way, int userId)
        {
            if (way.OwnerId == userId)
                return way.EncodedPoints;
            var points = GeoCoordinate.DecodePoints(way.EncodedPoints);
            points = points.SkipWhile(p => Polyline.Distance(p, points[0]) < way.DepartureDistancePrivacy).ToList();
            var arrival = points.LastOrDefault();
            points = points.AsEnumerable().Reverse().SkipWhile(p => Polyline.Distance(p, arrival) < way.ArrivalDistancePrivacy).Reverse().ToList();
            return Polyline.Encode(points);
        }
    }
}
