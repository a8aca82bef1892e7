/*
 * Keeps the signed-in account token in secure storage and mirrors it in a static field shared by
 * every instance, so storage is read only while that field is null. Reads that find an expired
 * token delete it from both places and report null, and setting a token overwrites both.
 */
using System;
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public class AccountTokenService : IAccountTokenService
    {
        private readonly IStorageService storageService;
        private static AccountToken currentToken = null;

        public AccountTokenService(IStorageService storageService)
        {
            this.storageService = storageService;
        }

        public async Task<AccountToken> GetAccountTokenAsync()
        {
            // Only a null cache triggers a storage read; if storage also has nothing, the cache
            // stays null and the next call reads storage again.
            if (currentToken == null)
                currentToken = await storageService.GetSecureAsync<AccountToken>("SECURE_STORAGE_KEY_ACCOUNT_TOKEN");

            if (currentToken == null)
                return null;

            if (currentToken.IsExpired)
            {
                await RemoveAccountTokenAsync();
                return null;
            }

            return currentToken;
        }

        public async Task RemoveAccountTokenAsync()
        {
            storageService.RemoveSecureValue("SECURE_STORAGE_KEY_ACCOUNT_TOKEN");
            currentToken = null;

            await Task.CompletedTask;
        }

        public async Task SetAccountTokenAsync(string token, long expires, bool isPremium)
        {
            currentToken = new AccountToken
            {
                Value = token,
                Expires = expires,
                CreationDate = DateTimeOffset.Now.ToUniversalTime().ToUnixTimeSeconds(),
                IsPremium = isPremium,           
            };         

            await storageService.SetSecureAsync("SECURE_STORAGE_KEY_ACCOUNT_TOKEN", currentToken);
        }
    }
}
