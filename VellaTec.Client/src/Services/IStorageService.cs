/*
 * Key-value storage split into a secure store and a preference store, each with string and generic
 * setters and getters plus removal by key.
 */
using System;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public interface IStorageService : IService
    {
        Task SetSecureAsync(string key, string value);

        Task SetSecureAsync<TItem>(string key, TItem value);

        Task<string> GetSecureAsync(string key);

        Task<TItem> GetSecureAsync<TItem>(string key);

        /// <summary>
        /// Removal is synchronous, unlike the setters and getters.
        /// </summary>
        void RemoveSecureValue(string key);

        Task SetPreferenceAsync<TItem>(string key, TItem value);

        Task<string> GetStringPreferenceAsync(string key);

        Task SetPreferenceAsync(string key, string value);

        Task<TItem> GetPreferenceAsync<TItem>(string key);

        /// <summary>
        /// Typed overloads for bool and DateTime sit beside the string and generic ones.
        /// </summary>
        Task SetPreferenceAsync(string key, bool value);

        Task<bool> GetBoolPreferenceAsync(string key);

        Task SetPreferenceAsync(string key, DateTime value);

        Task<DateTime> GetDateTimePreferenceAsync(string key);

        void RemovePreference(string key);
    }
}
