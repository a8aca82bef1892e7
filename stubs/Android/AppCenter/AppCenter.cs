// Stand-in for Microsoft.AppCenter (core, Analytics, Crashes): records what the app reports, sends nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }
        public static Type[] Services { get; private set; } = Type.EmptyTypes;

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services = services;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static bool Enabled { get; private set; } = true;
        public static List<(string name, IDictionary<string, string> properties)> Events { get; } = new List<(string, IDictionary<string, string>)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (Enabled) lock (Events) Events.Add((name, properties));
        }

        public static Task SetEnabledAsync(bool enabled)
        {
            Enabled = enabled;
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            // The properties are dropped here; App Center sends them with the error report.
            lock (Errors) Errors.Add(exception);
        }
    }
}
