/*
 * Implements IStorageService on top of Xamarin.Essentials, using SecureStorage for secret values
 * and Preferences for settings. Typed values are stored as JSON text through Newtonsoft.Json, and
 * an empty or missing string reads back as default(TItem). Strings, bools and DateTimes use the
 * native Preferences getters, with an empty string, false and DateTime.MinValue as their defaults.
 * The preference methods run synchronously and return completed tasks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public class XamarinEssentialsStorageService : IStorageService
    {
        public async Task<string> GetSecureAsync(string key)
        {
            return await Xamarin.Essentials.SecureStorage.GetAsync(key);
        }

        public async Task<TItem> GetSecureAsync<TItem>(string key)
        {
            var jsonValue = await Xamarin.Essentials.SecureStorage.GetAsync(key);
            // A missing key comes back from SecureStorage as null; null and empty both map to
            // default(TItem), which is null for a class.
            if (string.IsNullOrEmpty(jsonValue))
            {
                return default(TItem);
            }
            var value = JsonConvert.DeserializeObject<TItem>(jsonValue);
            return value;
        }
        public async Task SetSecureAsync(string key, string value)
        {
            await Xamarin.Essentials.SecureStorage.SetAsync(key, value);
        }
        public async Task SetSecureAsync<TItem>(string key, TItem value)
        {
            // A null value is serialized as the text "null", which reads back as null for
            // reference types.
            var jsonValue = JsonConvert.SerializeObject(value);
            await Xamarin.Essentials.SecureStorage.SetAsync(key, jsonValue);
        }
        public void RemoveSecureValue(string key)
        {
            Xamarin.Essentials.SecureStorage.Remove(key);
        }

        public Task<string> GetStringPreferenceAsync(string key)
        {
            // A missing key gives an empty string, which callers such as PreferenceService treat
            // as unset.
            var value = Xamarin.Essentials.Preferences.Get(key, string.Empty);
            return Task.FromResult(value);
        }
        public Task SetPreferenceAsync(string key, string value)
        {
            Xamarin.Essentials.Preferences.Set(key, value);
            return Task.CompletedTask;
        }

        public Task SetPreferenceAsync<TItem>(string key, TItem value)
        {
            // This overload shares its keys with the string overload, so GetStringPreferenceAsync
            // on the same key returns the raw JSON text.
            var jsonValue = JsonConvert.SerializeObject(value);
            Xamarin.Essentials.Preferences.Set(key, jsonValue);
            return Task.CompletedTask;
        }

        public Task<TItem> GetPreferenceAsync<TItem>(string key)
        {
            var jsonValue = Xamarin.Essentials.Preferences.Get(key, string.Empty);
            if (string.IsNullOrEmpty(jsonValue))
            {
                return Task.FromResult(default(TItem));
            }
            var value = JsonConvert.DeserializeObject<TItem>(jsonValue);
            return Task.FromResult(value);
        }

        public Task SetPreferenceAsync(string key, bool value)
        {
            Xamarin.Essentials.Preferences.Set(key, value);
            return Task.CompletedTask;
        }
        public Task<bool> GetBoolPreferenceAsync(string key)
        {
            var value = Xamarin.Essentials.Preferences.Get(key, false);
            return Task.FromResult(value);
        }

        public Task SetPreferenceAsync(string key, DateTime value)
        {
            Xamarin.Essentials.Preferences.Set(key, value);
            return Task.CompletedTask;
        }

        public Task<DateTime> GetDateTimePreferenceAsync(string key)
        {
            // DateTime.MinValue stands for a date that was never stored.
            var value = Xamarin.Essentials.Preferences.Get(key, DateTime.MinValue);
            return Task.FromResult(value);
        }

        public void RemovePreference(string key)
        {
            Xamarin.Essentials.Preferences.Remove(key);
        }
    }
}
