// Replaces the backend's place, weather and direction endpoints (gazetteer lookup, synthetic weather, straight segments)
using VellaTec.Client.Application.Model;
using VellaTecApi.Models;
using VellaTecApi.Services;

namespace VellaTecApi.Endpoints
{
    public static class PlaceEndpoints
    {
        public static void MapPlaces(this WebApplication app, Store store)
        {
            // The nearest gazetteer entry.
            app.MapGet("/api/v1/place", Reply.Authed(store, async (context, user) =>
            {
                var place = store.NearestPlace(new GeoCoordinate(Reply.Number(context, "latitude"), Reply.Number(context, "longitude")));
                return Reply.Json(new GetPlaceResponse
                {
                    Place = new PlaceSummary { PlaceID = place.Id, Name = place.Name, CountryCode = place.CountryCode, Location = new GeoCoordinate(place.Lat, place.Lon) }
                });
            }));

            // Hourly for 7 days from this hour; every 15 minutes for 6 hours from this quarter.
            app.MapGet("/api/v1/weather", Reply.Authed(store, async (context, user) =>
            {
                var place = store.Gazetteer.FirstOrDefault(p => p.Id == Reply.Int(context, "placeID"));
                if (place == null)
                    return Reply.Error(nameof(ErrorCode.BAD_REQUEST));
                var units = Reply.Units(context);
                var hour = DateTimeOffset.FromUnixTimeSeconds(Store.Now / 3600 * 3600);
                return Reply.Json(new WeatherPlace
                {
                    Units = units,
                    HourlyForecasts = Enumerable.Range(0, 7 * 24).Select(i => WeatherModel.At<Weather>(place.Lat, place.Lon, hour.AddHours(i), units)).ToList(),
                    ShortRangeForecasts = Enumerable.Range(0, 25).Select(i => WeatherModel.At<Weather>(place.Lat, place.Lon, Quarter(i), units)).ToList()
                });
            }));

            // Straight segments between the given points.
            app.MapPost("/api/v1/direction", Reply.Authed(store, async (context, user) =>
            {
                var request = await Reply.ReadAsync<DirectionRequest>(context);
                if (request.Points == null || request.Points.Count < 2)
                    return Reply.Error(nameof(ErrorCode.DirectionNotAvailable));
                var steps = request.Points.Select((p, i) =>
                {
                    var step = i == 0 ? 0 : Polyline.Distance(request.Points[i - 1], p);
                    return new DirectionStep { Location = p, Distance = i == 0 ? null : new Distance { MetricValue = step, ImperialValue = step / 1609.344 } };
                }).ToList();
                var metres = Polyline.Length(request.Points);
                return Reply.Json(new DirectionsResponse
                {
                    DistanceUnit = request.DistanceUnit,
                    Directions = new List<DirectionDetails>
                    {
                        new DirectionDetails
                        {
                            Steps = steps,
                            EncodedPoints = Polyline.Encode(request.Points),
                            MetricDistance = metres,
                            Distance = Math.Round(request.DistanceUnit == DistanceUnit.Mile ? metres / 1609.344 : metres / 1000, 2),
                            DistanceUnit = request.DistanceUnit,
                            Duration = Math.Round(metres / (Speed(request.WayMode) / 3.6))
                        }
                    }
                });
            }));
        }

        // Start of the current quarter of an hour plus i quarters: the radar's time slots.
        public static DateTimeOffset Quarter(int i) => DateTimeOffset.FromUnixTimeSeconds(Store.Now / 900 * 900 + i * 900);

        // In km/h.
        private static double Speed(WayMode mode)
        {
            switch (mode)
            {
                case WayMode.Walking:
                case WayMode.Golf:
                    return 5;
                case WayMode.KickScooter:
                    return 20;
                case WayMode.MotorCycle:
                case WayMode.Car:
                    return 50;
                default:
                    return 15;
            }
        }
    }
}
