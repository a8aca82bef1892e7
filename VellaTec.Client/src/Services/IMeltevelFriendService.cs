/*
 * Declares friend calls: listing friends, creating a request, accepting one by its token and
 * revoking a relationship by id, all asynchronous.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public interface IMeltevelFriendService : IMeltevelApiService
    {
        Task<ListFriendsResponse> ListFriendsAsync();

        Task<CreateFriendRequestResponse> CreateFriendRequestAsync();

        Task<AcceptFriendRequestResponse> AcceptFriendRequestAsync(string token);

        Task<RevokeFriendResponse> RevokeFriendAsync(int relationshipId);
    }
}
