// Replaces the backend's account, device and notification-settings endpoints
using VellaTec.Client.Application.Model;
using VellaTecApi.Models;
using VellaTecApi.Services;

namespace VellaTecApi.Endpoints
{
    public static class AccountEndpoints
    {
        public static void MapAccounts(this WebApplication app, Store store)
        {
            // A stored token may come along; it is ignored here.
            app.MapPost("/api/v1/account/authenticate", async (HttpContext context) =>
            {
                var credentials = await Reply.ReadAsync<AuthenticateCommand>(context);
                var user = store.Users.FirstOrDefault(u => u.Username == credentials.Username);
                if (user == null)
                    return Reply.Error(nameof(ErrorCode.UserNotFound));
                if (user.Password == null || user.Password != credentials.Password)
                    return Reply.Error(nameof(ErrorCode.UserPasswordNotMatch));
                return SignIn(store, user);
            });

            // The Google sign-in stand-in's server auth code is "4/" + email: one user per email.
            app.MapPost("/api/v1/account/gauthenticate", async (HttpContext context) =>
            {
                var code = (await Reply.ReadAsync<GAuthenticateCommand>(context)).AuthCode;
                if (code == null || !code.StartsWith("4/") || !code.Contains('@'))
                    return Reply.Error(nameof(ErrorCode.UserNotFound));
                var email = code.Substring(2);
                var user = store.Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                {
                    user = new User { Id = store.NextId(), Email = email, Username = email.Split('@')[0] };
                    store.Users.Add(user);
                }
                return SignIn(store, user);
            });

            app.MapGet("/api/v1/account/refresh", Reply.Authed(store, async (context, user) =>
            {
                user.IsPremium |= user.PurchaseAccepted;
                return SignIn(store, user);
            }));

            // With an id: that user's profile (the owner of a way).
            app.MapGet("/api/v1/account", Reply.Authed(store, async (context, user) =>
            {
                var id = Reply.Int(context, "id");
                var account = id == null ? user : store.User(id.Value);
                if (account == null)
                    return Reply.Error(nameof(ErrorCode.AccountNotFound));
                return Reply.Json(new GetAccountResponse { Username = account.Username, Twitter = account.Twitter, Facebook = account.Facebook, Instagram = account.Instagram });
            }));

            app.MapPut("/api/v1/account", Reply.Authed(store, async (context, user) =>
            {
                var update = await Reply.ReadAsync<UpdateAccountCommand>(context);
                if (update.Username != null && store.Users.Any(u => u != user && u.Username == update.Username))
                    return Reply.Error(nameof(ErrorCode.UserAlreadyExist));
                user.Username = update.Username ?? user.Username;
                user.Twitter = update.Twitter;
                user.Facebook = update.Facebook;
                user.Instagram = update.Instagram;
                return Reply.Json(new UpdateAccountResponse());
            }));

            // No store receipt can be verified here: every purchase is refused unless a test
            // called ApiHost.AcceptPurchases(true). An accepted one makes the user premium on
            // the next refresh.
            app.MapPost("/api/v1/account/purchase", Reply.Authed(store, async (context, user) =>
            {
                var purchase = await Reply.ReadAsync<SavePurchaseCommand>(context);
                if (!ApiHost.PurchasesAccepted || purchase?.Token == null)
                    return Reply.Error(nameof(ErrorCode.SubscriptionNotFound));
                user.PurchaseAccepted = true;
                return Reply.Json(new SendPurchaseResponse { FromRestaure = purchase.Token.FromRestaure });
            }));

            app.MapPost("/api/v1/device", Reply.Authed(store, async (context, user) =>
            {
                var handle = (await Reply.ReadAsync<RegisterDeviceCommand>(context)).Handle;
                var registrationId = store.Devices.FirstOrDefault(d => d.Value.UserId == user.Id && d.Value.Handle == handle).Key;
                if (registrationId == null)
                {
                    registrationId = Store.NewToken();
                    store.Devices[registrationId] = new Device { UserId = user.Id, Handle = handle };
                }
                return Reply.Json(new RegisterDeviceResponse { RegistrationId = registrationId });
            }));

            app.MapPut("/api/v1/device", Reply.Authed(store, async (context, user) =>
            {
                var request = await Reply.ReadAsync<DeviceRequest>(context);
                if (request.RegistrationId == null || !store.Devices.TryGetValue(request.RegistrationId, out var device) || device.UserId != user.Id)
                    return Reply.Error(nameof(ErrorCode.PushSubscriptionNotFound));
                device.Handle = request.Handle;
                device.Platform = request.Platform;
                return Reply.Json(new UpdateDeviceResponse());
            }));

            app.MapGet("/api/v1/notification", Reply.Authed(store, async (context, user) =>
                Reply.Json(new GetNotificationSettingsResponse { NotificationSettings = store.NotificationSettings.GetValueOrDefault(user.Id) })));

            app.MapPost("/api/v1/notification", Reply.Authed(store, async (context, user) =>
            {
                store.NotificationSettings[user.Id] = (await Reply.ReadAsync<SaveNotificationSettingsCommand>(context)).NotificationSettings;
                return Reply.Json(new SaveNotificationSettingsResponse());
            }));
        }

        private static IResult SignIn(Store store, User user)
        {
            var token = Store.NewToken();
            var expires = Store.Now + Store.TokenLifetimeSeconds;
            store.Tokens[token] = (user.Id, expires);
            return Reply.Json(new AuthenticateResponse { Token = token, Expires = expires, Username = user.Username, IsPremium = user.IsPremium });
        }
    }
}
