/*
 * Shared HTTP plumbing for the API clients: a subclass sets baseUri and supplies the token source
 * and the 401 policy, then calls SendAsync for JSON requests or GetByteArrayAsync for raw
 * downloads. SendAsync checks connectivity first and, while offline, can serve a copy saved under
 * cacheKey; otherwise it sends the request with an optional bearer header and turns each HTTP
 * outcome into a TResponse whose Success and ErrorCode carry the result. Successful bodies sent
 * with a cacheKey are written back to preferences, which is what later offline calls return. The
 * HttpClient comes from the device service and is disposed along with this object.
 */
using System.Threading.Tasks;
using System.Net.Http;
using System;
using System.Net;
using VellaTec.Client.Application.Model;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text;

namespace VellaTec.Client.Services
{
    public abstract class ApiServiceBase : IMeltevelApiService, IDisposable
    {
        /// <summary>
        /// 429 is cast into the enum so the switch below can match it like the named status codes.
        /// </summary>
        private const HttpStatusCode TooManyRequestsStatusCode = (HttpStatusCode)429;

        /// <summary>
        /// Must be set by a subclass before any request, because every path is resolved relative to
        /// it.
        /// </summary>
        protected Uri baseUri;
        private readonly HttpClient httpClient;
        private readonly IConnectivityService connectivityService;
        private readonly IDeviceService deviceService;
        protected readonly IStorageService storageService;

        abstract protected Task<AccountToken> GetTokenAsync();
        /// <summary>
        /// When true, a 401 answer also sends the user to the splash screen before the failed
        /// response is returned.
        /// </summary>
        abstract protected bool RedirectOnUnauthorizedAccess { get; }

        public ApiServiceBase(IConnectivityService connectivityService, IDeviceService deviceService, IStorageService storageService)
        {         
            this.connectivityService = connectivityService;
            this.deviceService = deviceService;
            httpClient = this.deviceService.HttpClient;
            this.storageService = storageService;
        }

        protected async Task<TResponse> SendAsync<TResponse>(HttpMethod method, string relativePath, object body = null, string cacheKey = null, bool withAccessToken = true) where TResponse : IResponse, new()
        {
            if (!connectivityService.HasNetworkAccess())
            {
                // The cache is consulted only when a key is given. Copies are saved after Success
                // is set to true, so a cached hit reports success, and OFFLINE_MODE is raised
                // instead of NO_INTERNET_ACCESS.
                if (!string.IsNullOrEmpty(cacheKey))
                {
                    TResponse cachedResponse = await storageService.GetPreferenceAsync<TResponse>(cacheKey);
                    if (cachedResponse != null)
                    {
                        deviceService.NotifyError(ErrorCode.OFFLINE_MODE);
                        return cachedResponse;
                    }
                }
                deviceService.NotifyError(ErrorCode.NO_INTERNET_ACCESS);
                return new TResponse() { Success = false, ErrorCode = ErrorCode.NO_INTERNET_ACCESS };
            }

            AccountToken token = null;
            // withAccessToken false skips the header entirely even when a token is stored.
            if (withAccessToken == true)
            {
                // May return null, for example when the stored token has expired; in that case the
                // request goes out without an Authorization header.
                token = await GetTokenAsync();
            }

            HttpContent httpContent = null;
            if (body != null)
            {
                // A null body sends no content at all; any other object is serialized by
                // Newtonsoft.Json as UTF-8 JSON.
                httpContent = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            // Relative resolution keeps the base path only when it ends in a slash: a base of
            // X/api/v1/ with "account" gives X/api/v1/account.
            var request = new HttpRequestMessage(method, new Uri(baseUri, relativePath))
            {
                Content = httpContent             
            };

            if (token != null)
            {
                request.Headers.TryAddWithoutValidation("Authorization", $"Bearer {token.Value}");
            }
          
            try
            {
                HttpResponseMessage response = await httpClient.SendAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    string responseBody = await response.Content.ReadAsStringAsync();
                    // An empty 2xx body, as with 204, yields a fresh TResponse with Success true,
                    // and nothing is cached.
                    if (!string.IsNullOrEmpty(responseBody))
                    {
                        TResponse responseObject = JsonConvert.DeserializeObject<TResponse>(responseBody);
                        // Overrides any Success value that the JSON carried, so the cached copy
                        // and the caller both see true.
                        responseObject.Success = true;

                        if (!string.IsNullOrEmpty(cacheKey))
                        {
                            await storageService.SetPreferenceAsync(cacheKey, responseObject);
                        }

                        return responseObject;
                    }
                    else
                        return new TResponse() { Success = true };
                }
                else
                {
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.BadRequest:
                            // A 400 body is read as validation details; an empty body, or an
                            // unknown or empty code, falls back to BAD_REQUEST.
                            var validationError = JsonConvert.DeserializeObject<ValidationProblemDetails>(await response.Content.ReadAsStringAsync());
                            // Enum.TryParse ignores case here, so "bad_request" and "BAD_REQUEST"
                            // map to the same member.
                            if (string.IsNullOrEmpty(validationError?.ErrorCode) || !Enum.TryParse(validationError.ErrorCode, true, out ErrorCode errorCode))
                            {
                                errorCode = ErrorCode.BAD_REQUEST;
                            }

                            return new TResponse() { Success = false, ErrorCode = errorCode };

                        case HttpStatusCode.Unauthorized:
                            if (RedirectOnUnauthorizedAccess)
                            {
                                // The redirect does not end the call; the caller still receives
                                // ACCOUNT_TOKEN_EXPIRED.
                                deviceService.RedirectToSplashScreen();
                            }
                            return new TResponse() { Success = false, ErrorCode = ErrorCode.ACCOUNT_TOKEN_EXPIRED };

                        case TooManyRequestsStatusCode:
                            return new TResponse() { Success = false, ErrorCode = ErrorCode.TOO_MANY_REQUESTS };

                        default:
                            // Every other non-success status, including 403, 404 and 5xx,
                            // collapses to INTERNAL_ERROR.
                            return new TResponse() { Success = false, ErrorCode = ErrorCode.INTERNAL_ERROR };
                    }
                }
            }
            catch (Exception)
            {
                // This covers transport failures, timeouts, JSON parse errors and failures while
                // writing the cache, since all of them happen inside the try block.
                return new TResponse() { Success = false, ErrorCode = ErrorCode.INTERNAL_ERROR };
            }
        }

        /// <summary>
        /// Returns null when offline, on transport failure or when the server answers with an
        /// error status.
        /// </summary>
        protected async Task<byte[]> GetByteArrayAsync(string relativePath)
        {
            byte[] result = null;

            // Unlike SendAsync, there is no cached fallback for binary downloads.
            if (!connectivityService.HasNetworkAccess())
            {               
                deviceService.NotifyError(ErrorCode.NO_INTERNET_ACCESS);
                return null;
            }

            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(baseUri, relativePath));

            // Always asks for the token, unlike SendAsync with withAccessToken.
            AccountToken token = await GetTokenAsync();
            if (token != null)
            {
                request.Headers.TryAddWithoutValidation("Authorization", $"Bearer {token.Value}");
            }

            try
            {
                HttpResponseMessage response = await httpClient.SendAsync(request);
                // The body is not read on an error status, so the caller cannot tell an error
                // status apart from a transport failure.
                if (!response.IsSuccessStatusCode)
                    return null;
                result = await response.Content.ReadAsByteArrayAsync();               
            }
            catch (Exception)
            {
                return null;
            }

            return result;
        }

        protected string CleanPositionParameter(double value)
        {
            // double.ToString follows the current culture, so 4.35 may print as "4,35"; replacing
            // the comma gives "4.35" for the query string.
            return value.ToString().Replace(",", ".");
        }

        public virtual void Dispose()
        {
            // Disposes the client obtained from the device service, so any other holder of that
            // client loses it as well.
            httpClient?.Dispose();
        }
    }
}
