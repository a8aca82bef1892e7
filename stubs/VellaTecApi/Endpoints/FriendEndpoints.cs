// Replaces the backend's friend endpoints: request tokens, relationships, revocation
using VellaTec.Client.Application.Model;
using VellaTecApi.Models;
using VellaTecApi.Services;

namespace VellaTecApi.Endpoints
{
    public static class FriendEndpoints
    {
        public static void MapFriends(this WebApplication app, Store store)
        {
            app.MapGet("/api/v1/friend", Reply.Authed(store, async (context, user) =>
                Reply.Json(new ListFriendsResponse
                {
                    Friends = store.Relationships.Where(r => r.Has(user.Id))
                                   .Select(r => new Friend { RelationshipID = r.Id, Username = store.User(r.Other(user.Id))?.Username }).ToList()
                })));

            // The token goes unescaped into a shared link, so it is URL-safe.
            app.MapPost("/api/v1/friend", Reply.Authed(store, async (context, user) =>
            {
                var token = Store.NewToken();
                store.FriendRequests[token] = user.Id;
                return Reply.Json(new CreateFriendRequestResponse { RequestToken = token });
            }));

            app.MapPut("/api/v1/friend", Reply.Authed(store, async (context, user) =>
            {
                var token = (await Reply.ReadAsync<AcceptFriendRequestCommand>(context)).Token;
                if (token == null || !store.FriendRequests.TryGetValue(token, out int requester) || requester == user.Id)
                    return Reply.Error(nameof(ErrorCode.ConfirmationKeyNotFound));
                store.FriendRequests.Remove(token);
                if (!store.AreFriends(requester, user.Id))
                    store.Relationships.Add(new Relationship { Id = store.NextId(), UserA = requester, UserB = user.Id });
                return Reply.Json(new AcceptFriendRequestResponse());
            }));

            // Also takes the relationship out of every way shared through it.
            app.MapDelete("/api/v1/friend", Reply.Authed(store, async (context, user) =>
            {
                var relationship = store.Relationship(Reply.Int(context, "id") ?? 0);
                if (relationship == null || !relationship.Has(user.Id))
                    return Reply.Error(nameof(ErrorCode.AccountNotFound));
                store.Relationships.Remove(relationship);
                foreach (var way in store.Ways)
                {
                    if (way.MemberRelationshipIds.Remove(relationship.Id))
                        way.TimeStamp = store.NextTimeStamp();
                }
                return Reply.Json(new RevokeFriendResponse());
            }));
        }
    }
}
