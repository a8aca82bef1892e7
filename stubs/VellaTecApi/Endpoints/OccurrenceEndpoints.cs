// Replaces the backend's occurrence endpoints: occurrences derived from each way's cron expression, with weather
using VellaTec.Client.Application.Model;
using VellaTecApi.Models;
using VellaTecApi.Services;

namespace VellaTecApi.Endpoints
{
    public static class OccurrenceEndpoints
    {
        // Weather offsets around the start of an occurrence, in minutes.
        private static readonly int[] offsets = Enumerable.Range(-4, 9).Select(i => i * 15).ToArray();

        public static void MapOccurrences(this WebApplication app, Store store)
        {
            // Active ways the caller owns or was shared, each occurrence with the weather at its start.
            app.MapGet("/api/v1/occurrence/my", Reply.Authed(store, async (context, user) =>
            {
                var units = Reply.Units(context);
                var occurrences = new MyOccurrencesResponse();
                foreach (var way in store.Ways.Where(w => w.IsActive && (w.OwnerId == user.Id || store.IsMember(w, user.Id))))
                {
                    occurrences.AddRange(Current(store, way).Select(o => new WayOccurrenceSummary
                    {
                        OccurrenceID = o.Id,
                        WayID = way.Id,
                        PartitionID = way.OwnerId,
                        WayName = way.Name,
                        WayMode = way.Mode,
                        OccurrenceDate = o.Start,
                        IsOwner = way.OwnerId == user.Id,
                        SharedBy = store.User(way.OwnerId)?.Username,
                        Weather = WeatherModel.At<Weather>(way.Points[0].Latitude, way.Points[0].Longitude, o.Start, units),
                        Units = units
                    }));
                }
                occurrences.Sort((a, b) => a.OccurrenceDate.CompareTo(b.OccurrenceDate));
                return Reply.Json(occurrences);
            }));

            // The way, its steps with the time each is passed, and weather per 15-minute offset.
            app.MapGet("/api/v1/occurrence", Reply.Authed(store, async (context, user) =>
            {
                var id = Reply.Int(context, "id") ?? 0;
                var way = Find(store, id);
                if (way == null || (way.OwnerId != user.Id && !store.IsMember(way, user.Id)))
                    return Reply.Error(nameof(ErrorCode.WayNotFound));
                var units = Reply.Units(context);
                var start = Start(store, id);
                var total = Polyline.Length(way.Points);
                double travelled = 0;
                var steps = new List<WayOccurrenceStep>();
                for (int i = 0; i < way.Points.Count; i++)
                {
                    var step = i == 0 ? 0 : Polyline.Distance(way.Points[i - 1], way.Points[i]);
                    travelled += step;
                    var passing = start.AddSeconds(total > 0 ? way.Duration * travelled / total : 0);
                    steps.Add(new WayOccurrenceStep
                    {
                        Location = way.Points[i],
                        Distance = i == 0 ? null : new Distance { MetricValue = step, ImperialValue = step / 1609.344 },
                        WeatherCollection = Weathers(way.Points[i], passing, units)
                    });
                }
                return Reply.Json(new WayOccurrenceDetails
                {
                    OccurrenceID = id,
                    WayID = way.Id,
                    PartitionID = way.OwnerId,
                    TimeStamp = store.MovedOccurrences.TryGetValue(id, out var moved) ? moved.TimeStamp : way.TimeStamp,
                    WayName = way.Name,
                    WayMode = way.Mode,
                    IsOwner = way.OwnerId == user.Id,
                    OccurrenceDate = start,
                    Units = units,
                    Way = WayEndpoints.Summary(way, way.EncodedPoints),
                    WeatherCollection = Weathers(way.Points[0], start, units),
                    Steps = steps
                });
            }));

            // Moves one occurrence; it keeps its id.
            app.MapPut("/api/v1/occurrence", Reply.Authed(store, async (context, user) =>
            {
                var request = await Reply.ReadAsync<UpdateOccurrenceCommand>(context);
                var way = Find(store, request.OccurrenceID);
                if (way == null)
                    return Reply.Error(nameof(ErrorCode.WayNotFound));
                if (way.OwnerId != user.Id)
                    return Reply.Error(nameof(ErrorCode.NotAuthorizedForOccurrenceToUpdate));
                if (request.OccurrenceDate <= Store.Now)
                    return Reply.Error(nameof(ErrorCode.StartDateMustBeInFuture));
                var timeStamp = store.NextTimeStamp();
                store.MovedOccurrences[request.OccurrenceID] = (DateTimeOffset.FromUnixTimeSeconds(request.OccurrenceDate).UtcDateTime, timeStamp);
                return Reply.Json(new UpdateOccurrenceResponse { TimeStamp = timeStamp });
            }));

            // Only that date goes; a recurrent way keeps its other days.
            app.MapDelete("/api/v1/occurrence", Reply.Authed(store, async (context, user) =>
            {
                var id = Reply.Int(context, "id") ?? 0;
                var way = Find(store, id);
                if (way == null)
                    return Reply.Error(nameof(ErrorCode.WayNotFound));
                if (way.OwnerId != user.Id)
                    return Reply.Error(nameof(ErrorCode.NotAuthorizedForOccurrenceToDelete));
                store.DeletedOccurrences.Add(id);
                return Reply.Json(new DeleteOccurenceResponse());
            }));
        }

        // The way of a readable occurrence: known, not deleted, and still on its way's schedule.
        private static Way Find(Store store, int id)
        {
            if (!store.Occurrences.TryGetValue(id, out var occurrence) || store.DeletedOccurrences.Contains(id))
                return null;
            var way = store.Ways.FirstOrDefault(w => w.Id == occurrence.WayId);
            return way != null && Cron.Parse(way.CronExpression).Matches(occurrence.Start) ? way : null;
        }

        private static DateTimeOffset Start(Store store, int id) =>
            new DateTimeOffset(store.MovedOccurrences.TryGetValue(id, out var moved) ? moved.Start : store.Occurrences[id].Start);

        // Scheduled occurrences not over yet, and moved ones, minus the deleted.
        private static IEnumerable<(int Id, DateTimeOffset Start)> Current(Store store, Way way)
        {
            var now = DateTime.UtcNow;
            var ids = Cron.Parse(way.CronExpression).Occurrences(now, way.Duration).Select(start => store.OccurrenceId(way.Id, start))
                          .Concat(store.MovedOccurrences.Keys.Where(id => store.Occurrences[id].WayId == way.Id))
                          .Distinct().ToList();
            return ids.Where(id => Find(store, id) != null).Select(id => (id, Start(store, id))).Where(o => o.Item2.AddSeconds(way.Duration) > now);
        }

        private static List<WeatherOffset> Weathers(GeoCoordinate location, DateTimeOffset date, Units units) =>
            offsets.Select(offset =>
            {
                var weather = WeatherModel.At<WeatherOffset>(location.Latitude, location.Longitude, date.AddMinutes(offset), units);
                weather.OffsetInMinutes = offset;
                return weather;
            }).ToList();
    }
}
