// Stand-in for the Java binding base types (Java.Lang, Java.IO, Java.Util) and Javax.Net.Ssl.
namespace Java.Lang
{
    public class Object
    {
        internal object value;

        public Object() { }

        internal static Object Wrap(object value) => value as Object ?? (value == null ? null : new Object { value = value });

        public override string ToString() => value?.ToString() ?? base.ToString();

        public static implicit operator Object(Object[] value) => Wrap(value);
        public static explicit operator Object[](Object value) => (Object[])value?.value;
        public static implicit operator Object(int value) => Wrap(value);
        public static explicit operator int(Object value) => (int)value.value;
    }

    public interface ICharSequence { }

    public sealed class String : Object, ICharSequence
    {
        public String(string text) { value = text; }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent, child); }
        public File(File parent, string child) : this(parent.Path, child) { }

        public string Path { get; }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language) { Language = language; }
        public Locale(string language, string country) : this(language) { Country = country; }

        public string Language { get; }
        public string Country { get; } = "";
        // The phone's language (a device setting).
        public static Locale Default { get; set; } = new Locale("en", "US");

        public static Locale ForLanguageTag(string languageTag)
        {
            // A null tag gives an empty locale here, where Java throws; '_' splits like '-', where
            // Java stops parsing at it.
            var parts = (languageTag ?? "").Split('-', '_');
            return parts.Length > 1 ? new Locale(parts[0].ToLowerInvariant(), parts[1].ToUpperInvariant()) : new Locale(parts[0].ToLowerInvariant());
        }

        /// <summary>
        /// An empty language gives an empty tag here; Java gives "und".
        /// </summary>
        public string ToLanguageTag() => Country == "" ? Language : Language + "-" + Country;
        public override string ToString() => Country == "" ? Language : Language + "_" + Country;
    }
}

namespace Javax.Net.Ssl
{
    public abstract class SSLSocketFactory : Java.Lang.Object { }

    public interface IHostnameVerifier { }

    public abstract class HttpsURLConnection : Java.Lang.Object
    {
        public static IHostnameVerifier DefaultHostnameVerifier { get; } = new DefaultVerifier();
        class DefaultVerifier : Java.Lang.Object, IHostnameVerifier { }
    }
}
