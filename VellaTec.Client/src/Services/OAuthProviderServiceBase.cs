/*
 * Turns an exchange token held in secure storage, under a key per exchange type, into the access
 * token the base API service asks for. Expired tokens first go through the subclass's refresh
 * command. If nothing is stored or the refresh fails, null is returned.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;
using System;

namespace VellaTec.Client.Services
{
    public abstract class OAuthProviderServiceBase : ApiServiceBase
    {
        protected abstract TokenExchangeType TokenExchangeType { get; }

        protected abstract Task<bool> RefreshTokenCommandAsync(TokenExchange token);

        public OAuthProviderServiceBase(
            IConnectivityService connectivityService,
            IDeviceService deviceService,
            IStorageService storageService
        ) : base(connectivityService, deviceService, storageService)
        {

        }

        protected override bool RedirectOnUnauthorizedAccess => false;

        protected override async Task<AccountToken> GetTokenAsync()
        {
            var tokenExchange = await storageService.GetSecureAsync<TokenExchange>("SECURE_STORAGE_EXCHANGE_TOKEN" + TokenExchangeType.ToString());
            if(tokenExchange == null) { return null; }

            if (tokenExchange.IsExpired)
            {
                // The token below is built from the same object read above, and storage is not
                // read again after the refresh.
                if (!await RefreshTokenCommandAsync(tokenExchange)) { return null; }
            }

            return new AccountToken
            {
                Expires = tokenExchange.Expires,
                Value = tokenExchange.AccessToken
            };
        }
    }
}
