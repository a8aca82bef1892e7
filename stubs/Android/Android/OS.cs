// Stand-in for Android.OS, Android.Runtime, Android.Util, Android.Text.Format and Android.Net.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public Bundle() { }

        internal void Put(string key, object value) => map[key] = value;
        T Get<T>(string key, T defaultValue) => map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public bool ContainsKey(string key) => map.ContainsKey(key);
        public string GetString(string key) => map.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public double GetDouble(string key, double defaultValue = 0) => Get(key, defaultValue);

        public override string ToString() => "{" + string.Join(", ", map.Select(p => p.Key + "=" + p.Value)) + "}";
    }

    public interface IBinder { }
    public interface IParcelable { }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public class Build : Java.Lang.Object
    {
        public static class VERSION
        {
            /// <summary>
            /// A fixed level, whereas Android reports the API level of the device running the app.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public static class StrictMode
    {
        /// <summary>
        /// The policy is discarded; Android applies it to the running process.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy) { }

        public sealed class VmPolicy : Java.Lang.Object
        {
            public class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Util
{
    public class TypedValue : Java.Lang.Object
    {
        public int Data;
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed values of one phone screen, not the metrics of the actual display.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2340;
        public float Density { get; set; } = 2.75f;
        public float Xdpi { get; set; } = 440;
        public float Ydpi { get; set; } = 440;
    }

    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string attribute);
    }
}

namespace Android.Text.Format
{
    public static class DateUtils { }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, OS.IParcelable
    {
        readonly System.Uri uri;
        readonly string text;

        Uri(string text)
        {
            this.text = text;
            // Only absolute URIs parse; for a relative one every part below is null, whereas
            // Android's Uri.parse still gives its path and query.
            System.Uri.TryCreate(text, UriKind.Absolute, out uri);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => uri?.Scheme;
        public string Host => uri?.Host;
        public string Path => uri?.AbsolutePath;
        public string LastPathSegment => uri?.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();

        public string GetQueryParameter(string key) =>
            uri?.Query.TrimStart('?').Split('&').Select(p => p.Split('=', 2))
                .Where(p => System.Uri.UnescapeDataString(p[0]) == key)
                .Select(p => p.Length > 1 ? System.Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "").FirstOrDefault();

        public override string ToString() => text;
    }

    public class SSLSessionCache : Java.Lang.Object { }

    public class SSLCertificateSocketFactory : Javax.Net.Ssl.SSLSocketFactory
    {
        public static Javax.Net.Ssl.SSLSocketFactory GetDefault(int handshakeTimeoutMillis, SSLSessionCache cache) => new SSLCertificateSocketFactory();
    }
}
