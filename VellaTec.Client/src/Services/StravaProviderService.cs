/*
 * Calls the Strava v3 API for the athlete, activities, routes and segments, and supplies the token
 * refresh step that OAuthProviderServiceBase declares. Requests go through the base class
 * SendAsync. ListRoutesAsync first fetches the athlete, because the routes route needs the athlete
 * id. RefreshTokenCommandAsync exchanges the authorization code when no refresh token is held and
 * uses the refresh token otherwise, then saves the new tokens in secure storage.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;
using MediatR;
using Microsoft.Extensions.Options;

namespace VellaTec.Client.Services
{
    public class StravaProviderService : OAuthProviderServiceBase, IStravaProviderService
    {
        /// <summary>
        /// The snake_case property names mirror the fields of the Strava token response so that
        /// they map directly. expires_at is copied unchanged into TokenExchange.Expires.
        /// </summary>
        public class StravaOAuthTokenResponse : ResponseBase
        {
            public string access_token { get; set; }
            public string refresh_token { get; set; }
            public long expires_at { get; set; }
        }
        private readonly string secret;
        private readonly IPreferenceService preferenceService;
        protected override TokenExchangeType TokenExchangeType 
        {
            get
            {
                return TokenExchangeType.Strava;
            }
        }
        public StravaProviderService(IConnectivityService connectivityService, IDeviceService deviceService, IPreferenceService preferenceService, IStorageService storageService, IOptions<VellaTecConfiguration> configuration)
            :base(connectivityService, deviceService, storageService)
        {
            this.baseUri = new Uri("https://www.strava.com/api/v3/");
            this.preferenceService = preferenceService;
            // The secret comes from configuration and is sent only in the oauth/token requests.
            this.secret = configuration.Value.StvSecret;
        }
        public async Task<GetStravaAthleteResponse> GetAthleteAsync()
        {
            var response = await this.SendAsync<GetStravaAthleteResponse>(HttpMethod.Get, "athlete", null, withAccessToken: true);
            return response;
        }

        public async Task<ListStravaActivitiesResponse> ListActivitiesAsync()
        {
            // There is no page parameter, so only the first page is fetched, which holds at most
            // 100 activities.
            var response = await this.SendAsync<ListStravaActivitiesResponse>(HttpMethod.Get, "athlete/activities?per_page=100", null, withAccessToken: true);
            return response;
        }

        public async Task<ListStravaRoutesResponse> ListRoutesAsync()
        {
            var athleteResponse = await GetAthleteAsync();
            // If the athlete lookup fails, the routes endpoint is not called, and the athlete
            // ErrorCode is passed on in a failed routes response.
            if (athleteResponse.Success)
            {
                var response = await this.SendAsync<ListStravaRoutesResponse>(HttpMethod.Get, $"athletes/{athleteResponse.Id}/routes?per_page=100", null, withAccessToken: true);
                return response;
            }
            else
            {
                return new ListStravaRoutesResponse() { Success = false, ErrorCode = athleteResponse.ErrorCode};
            }
            
        }
        public async Task<ExploreStravaSegmentsResponse> ExploreSegmentsAsync(WayMode mode, Bounds bounds)
        {
            // The bounds are built as south-west latitude, south-west longitude, north-east
            // latitude and north-east longitude, joined by commas, with each number passed through
            // CleanPositionParameter.
            var boundsParameter = CleanPositionParameter(bounds.Southwest.Latitude) + "," + CleanPositionParameter(bounds.Southwest.Longitude) + ",";
            boundsParameter += CleanPositionParameter(bounds.Northeast.Latitude) + "," + CleanPositionParameter(bounds.Northeast.Longitude);
            // Cycling is sent as "riding" and every other mode as "running".
            var sport = mode == WayMode.Cycling ? "riding" : "running";

            var response = await this.SendAsync<ExploreStravaSegmentsResponse>(HttpMethod.Get, "segments/explore?bounds=" + boundsParameter + "&activity_type=" + sport, null, withAccessToken: true);
            return response;
        }
        public async Task<ListStravaStarSegmentsResponse> ListStarSegmentsAsync()
        {
            var response = await this.SendAsync<ListStravaStarSegmentsResponse>(HttpMethod.Get, "segments/starred?per_page=100", null, withAccessToken: true);
            return response;
        }
        public async Task<GetStravaSegmentResponse> GetSegmentAsync(long id)
        {
            var response = await this.SendAsync<GetStravaSegmentResponse>(HttpMethod.Get, $"segments/{id}", null, withAccessToken: true);
            return response;
        }

        protected override async Task<bool> RefreshTokenCommandAsync(TokenExchange token)
        {
            StravaOAuthTokenResponse resp = null;
            // No refresh token means first authorization, so the stored code is exchanged with
            // grant_type authorization_code. Both token requests are sent without an access token.
            if(string.IsNullOrEmpty(token.RefreshToken))
            {
                resp = await this.SendAsync<StravaOAuthTokenResponse>(HttpMethod.Post, "oauth/token", new { client_id = "YOUR_STRAVA_CLIENT_ID", client_secret = secret, code = token.Code, grant_type = "authorization_code" }, withAccessToken: false);
            }
            else
            {
                resp = await this.SendAsync<StravaOAuthTokenResponse>(HttpMethod.Post, "oauth/token", new { client_id = "YOUR_STRAVA_CLIENT_ID", client_secret = secret, refresh_token = token.RefreshToken, grant_type = "refresh_token" }, withAccessToken: false);
            }
            // On success the token is updated in place and saved under a key that ends in its type
            // name, for example "SECURE_STORAGE_EXCHANGE_TOKENStrava". On failure nothing is saved
            // and false is returned.
            if (resp != null && resp.Success)
            {
                token.AccessToken = resp.access_token;
                token.RefreshToken = resp.refresh_token;
                token.Expires = resp.expires_at;
                await storageService.SetSecureAsync<TokenExchange>($"SECURE_STORAGE_EXCHANGE_TOKEN{token.Type.ToString()}", token);
                return true;
            }
            return false;
        }
    }
}
