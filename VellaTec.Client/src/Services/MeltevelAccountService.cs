/*
 * Account endpoints of the API: each method builds a path and an optional anonymous payload and
 * hands them to SendAsync, so connectivity checks, the bearer token and status mapping all come
 * from the base classes. No call passes a cache key, so none of them has an offline fallback.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;
using System;
using Microsoft.Extensions.Options;
using System.Net.Http;

namespace VellaTec.Client.Services
{
    public class MeltevelAccountService : MeltevelApiServiceBase, IMeltevelAccountService
    {
        public MeltevelAccountService(IOptions<VellaTecConfiguration> configuration, IConnectivityService connectivityService, IDeviceService deviceService, IAccountTokenService accountTokenService, IStorageService storageService) : base(configuration, connectivityService, deviceService, accountTokenService, storageService)
        {
        }

        public async Task<GetAccountResponse> GetAccountAsync(int? userId, int? partitionId)
        {
            var callResource = $"account";
            // Both ids are required; if only one is given, the query is dropped and plain
            // "account" is requested. For example, userId 5 and partitionId 2 give
            // "account?id=5&partitionId=2".
            if (userId != null && partitionId != null)
            {
                callResource = callResource + $"?id={userId.Value}&partitionId={partitionId.Value}";
            }

            return await SendAsync<GetAccountResponse>(HttpMethod.Get, callResource);
        }

        public async Task<AuthenticateResponse> AuthenticateAsync(string username, string password)
        {
            // Anonymous property names become the JSON keys as written:
            // {"username":…,"password":…}.
            var payload = new
            {
                username = username,
                password = password
            };

            // withAccessToken defaults to true, so a stored token is still attached to the login
            // request.
            return await SendAsync<AuthenticateResponse>(HttpMethod.Post, "account/authenticate", payload);
        }

        public async Task<AuthenticateResponse> GAuthenticateAsync(string authCode)
        {
            var payload = new
            {
                authCode = authCode
            };

            return await SendAsync<AuthenticateResponse>(HttpMethod.Post, "account/gauthenticate", payload);
        }

        public async Task<AuthenticateResponse> RefreshToken()
        {
            // The response is only returned; nothing here stores the new token, so the caller has
            // to pass it to the token service.
            return await SendAsync<AuthenticateResponse>(HttpMethod.Get, "account/refresh");
        }

        public async Task<UpdateAccountResponse> UpdateAccountAsync(string username, string facebook, string twitter, string instagram)
        {
            // Property names are taken from the parameter names, giving keys username, facebook,
            // twitter and instagram.
            var payload = new
            {
                username,
                facebook,
                twitter,
                instagram
            };

            return await SendAsync<UpdateAccountResponse>(HttpMethod.Put, "account", payload);
        }

        public async Task<SendPurchaseResponse> PurchaseAsync(PurchaseToken token)
        {
            // The token object is nested under a "token" key rather than sent as the whole body.
            var payload = new
            {
                token
            };
            return await SendAsync<SendPurchaseResponse>(HttpMethod.Post, "account/purchase", payload);
        }
    }
}
