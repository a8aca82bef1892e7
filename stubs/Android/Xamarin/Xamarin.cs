// Stand-in for Xamarin.Android.Net.AndroidClientHandler and Xamarin.Essentials.Platform (the Android-only parts).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
    // An HttpClientHandler whose host map (a device setting) sends requests for a named host to another base URL.
    public class AndroidClientHandler : HttpClientHandler
    {
        public static Dictionary<string, string> HostMap { get; } = new Dictionary<string, string>
        {
            ["www.strava.com"] = "http://127.0.0.1:5080/strava",
        };

        /// <summary>
        /// Unlike Xamarin's handler, which sends through Android's HttpURLConnection, this sends
        /// through HttpClientHandler, first rewriting any host in HostMap.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var uri = request.RequestUri;
            if (uri != null && HostMap.TryGetValue(uri.Host, out var target))
                request.RequestUri = new Uri(target.TrimEnd('/') + uri.PathAndQuery);
            return base.SendAsync(request, cancellationToken);
        }

        protected virtual global::Javax.Net.Ssl.SSLSocketFactory ConfigureCustomSSLSocketFactory(global::Javax.Net.Ssl.HttpsURLConnection connection) => null;
        protected virtual global::Javax.Net.Ssl.IHostnameVerifier GetSSLHostnameVerifier(global::Javax.Net.Ssl.HttpsURLConnection connection) => null;
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static global::Android.App.Activity CurrentActivity => global::Android.App.ActivityHost.Current;

        /// <summary>
        /// Empty, unlike Xamarin.Essentials, which keeps the activity.
        /// </summary>
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle) { }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults) { }
    }
}
