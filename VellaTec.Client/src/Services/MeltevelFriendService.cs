/*
 * Calls the "friend" endpoint to list friends, create and accept friend requests and revoke a
 * friendship; the calls differ only in HTTP method and payload. Only the list is cached, under the
 * response type's name, so it alone can be shown offline.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;
using System;
using Microsoft.Extensions.Options;
using System.Net.Http;

namespace VellaTec.Client.Services
{
    public class MeltevelFriendService : MeltevelApiServiceBase, IMeltevelFriendService
    {
        public MeltevelFriendService(IOptions<VellaTecConfiguration> configuration, IConnectivityService connectivityService, IDeviceService deviceService, IAccountTokenService accountTokenService, IStorageService storageService) : base(configuration, connectivityService, deviceService, accountTokenService, storageService)
        {
        }

        public async Task<ListFriendsResponse> ListFriendsAsync()
        {
            // Each successful fetch overwrites the cached "ListFriendsResponse" entry, which is
            // what an offline call returns.
            var response = await SendAsync<ListFriendsResponse>(HttpMethod.Get, "friend", null, nameof(ListFriendsResponse));
            return response;
        }

        public async Task<CreateFriendRequestResponse> CreateFriendRequestAsync()
        {
            // A POST with no body; the request is identified only by the bearer token.
            var response = await SendAsync<CreateFriendRequestResponse>(HttpMethod.Post, "friend");
            return response;
        }

        public async Task<AcceptFriendRequestResponse> AcceptFriendRequestAsync(string token)
        {
            // The token is wrapped as {"token":…} in the PUT body.
            var request = new
            {
                token
            };
            var response = await SendAsync<AcceptFriendRequestResponse>(HttpMethod.Put, "friend", request);
            return response;
        }

        public async Task<RevokeFriendResponse> RevokeFriendAsync(int relationshipId)
        {
            // The id travels in the query string because this DELETE sends no body.
            var response = await SendAsync<RevokeFriendResponse>(HttpMethod.Delete, $"friend?id={relationshipId}");
            return response;
        }
    }
}
