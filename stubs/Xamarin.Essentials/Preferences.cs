// Stand-in for Xamarin.Essentials.Preferences: values kept in memory for the process.
using System;
using System.Collections.Concurrent;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only string, bool and DateTime overloads exist here, without the library's int, long,
    /// double, float, shared-name variants and Clear.
    /// </summary>
    public static class Preferences
    {
        static readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

        public static bool ContainsKey(string key) => values.ContainsKey(key);
        public static void Remove(string key) => values.TryRemove(key, out _);

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);
        public static DateTime Get(string key, DateTime defaultValue) => Get<DateTime>(key, defaultValue);

        public static void Set(string key, string value)
        {
            // As on Android, storing null removes the key.
            if (value == null) Remove(key); else values[key] = value;
        }
        public static void Set(string key, bool value) => values[key] = value;
        public static void Set(string key, DateTime value) => values[key] = value;

        static T Get<T>(string key, T defaultValue) => values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;
    }
}
