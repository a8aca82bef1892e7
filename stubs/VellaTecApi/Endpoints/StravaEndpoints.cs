// Replaces the Strava API (under /strava/): OAuth, athlete, activities, routes and segments from Data/strava.json
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using VellaTecApi.Models;
using VellaTecApi.Services;

namespace VellaTecApi.Endpoints
{
    public static class StravaEndpoints
    {
        private const int TokenLifetimeSeconds = 6 * 3600;

        public static void MapStrava(this WebApplication app, Store store)
        {
            // Strava's approval page: the data file's first athlete approves at once.
            app.MapGet("/strava/oauth/authorize", (HttpContext context) =>
            {
                var redirectUri = context.Request.Query["redirect_uri"].ToString();
                if (string.IsNullOrEmpty(redirectUri))
                    return Results.BadRequest();
                var code = Store.NewToken();
                store.StravaCodes[code] = store.Strava.Athletes[0].Id;
                // Strava's redirect also carries the scope the athlete accepted and the state the
                // caller sent; this stub appends only the code, and never reads client_id, scope
                // or state.
                return Results.Redirect(redirectUri + (redirectUri.Contains('?') ? "&" : "?") + "code=" + code);
            });

            // Codes and refresh tokens are single-use.
            app.MapPost("/strava/api/v3/oauth/token", async (HttpContext context) =>
            {
                var request = await Reply.ReadAsync<StravaTokenRequest>(context);
                int athleteId;
                // The client id and secret are never checked here, while Strava rejects a token
                // request with a wrong client id or secret.
                if (!(request.grant_type == "authorization_code" && request.code != null && store.StravaCodes.Remove(request.code, out athleteId))
                    && !(request.grant_type == "refresh_token" && request.refresh_token != null && store.StravaRefreshTokens.Remove(request.refresh_token, out athleteId)))
                    return Unauthorized();
                var response = new StravaProviderService.StravaOAuthTokenResponse { access_token = Store.NewToken(), refresh_token = Store.NewToken(), expires_at = Store.Now + TokenLifetimeSeconds };
                store.StravaTokens[response.access_token] = (athleteId, response.expires_at);
                store.StravaRefreshTokens[response.refresh_token] = athleteId;
                return Reply.Json(response);
            });

            app.MapGet("/strava/api/v3/athlete", Authed(store, (context, athlete) => Reply.Json(new GetStravaAthleteResponse { Id = athlete.Id })));

            app.MapGet("/strava/api/v3/athlete/activities", Authed(store, (context, athlete) =>
            {
                var activities = new ListStravaActivitiesResponse();
                // Only per_page is read. A page parameter is ignored, so every call gets the first
                // page, where Strava pages through the whole list.
                activities.AddRange(athlete.Activities.Take(PerPage(context)));
                return Reply.Json(activities);
            }));

            app.MapGet("/strava/api/v3/athletes/{id:int}/routes", Authed(store, (context, athlete) =>
            {
                var owner = store.Strava.Athletes.FirstOrDefault(a => a.Id == RouteId(context));
                if (owner == null)
                    return NotFound();
                var routes = new ListStravaRoutesResponse();
                routes.AddRange(owner.Routes.Take(PerPage(context)));
                return Reply.Json(routes);
            }));

            app.MapGet("/strava/api/v3/segments/starred", Authed(store, (context, athlete) =>
            {
                var starred = new ListStravaStarSegmentsResponse();
                starred.AddRange(store.Strava.Segments.Where(s => athlete.Starred.Contains(s.Id)).Take(PerPage(context)).Select(s => new ListStravaStarSegmentsResponse.StarSegmentResponse
                {
                    Id = s.Id,
                    Name = s.Name,
                    Distance = s.Distance,
                    Map = new ListStravaStarSegmentsResponse.StarSegmentMapResponse { Polyline = s.Polyline }
                }));
                return Reply.Json(starred);
            }));

            // bounds = "swLat,swLng,neLat,neLng"; segments with a point inside, of the activity type, at most 10.
            app.MapGet("/strava/api/v3/segments/explore", Authed(store, (context, athlete) =>
            {
                var bounds = context.Request.Query["bounds"].ToString().Split(',').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                var type = context.Request.Query["activity_type"] == "running" ? "Run" : "Ride";
                return Reply.Json(new ExploreStravaSegmentsResponse
                {
                    Segments = store.Strava.Segments
                        .Where(s => s.ActivityType == type && GeoCoordinate.DecodePoints(s.Polyline).Any(p => p.Latitude >= bounds[0] && p.Longitude >= bounds[1] && p.Latitude <= bounds[2] && p.Longitude <= bounds[3]))
                        .Take(10)
                        .Select(s => new StravaSegment { Id = s.Id, Name = s.Name, Points = s.Polyline, Distance = s.Distance }).ToList()
                });
            }));

            app.MapGet("/strava/api/v3/segments/{id:long}", Authed(store, (context, athlete) =>
            {
                var segment = store.Strava.Segments.FirstOrDefault(s => s.Id == RouteId(context));
                if (segment == null)
                    return NotFound();
                return Reply.Json(new GetStravaSegmentResponse { Type = segment.ActivityType, Map = new StravaMap { Polyline = segment.Polyline } });
            }));
        }

        private static long RouteId(HttpContext context) => long.Parse(context.Request.RouteValues["id"].ToString());

        private static int PerPage(HttpContext context) => Reply.Int(context, "per_page") ?? 30;

        private static IResult Unauthorized() => Reply.Json(new { message = "Authorization Error" }, 401);

        private static IResult NotFound() => Reply.Json(new { message = "Record Not Found" }, 404);

        // 401 without an unexpired access token.
        private static Func<HttpContext, IResult> Authed(Store store, Func<HttpContext, StravaAthlete, IResult> handler) =>
            context =>
            {
                var token = Store.Bearer(context.Request);
                if (token == null || !store.StravaTokens.TryGetValue(token, out var t) || t.Expires <= Store.Now)
                    return Unauthorized();
                return handler(context, store.Strava.Athletes.First(a => a.Id == t.AthleteId));
            };
    }
}
