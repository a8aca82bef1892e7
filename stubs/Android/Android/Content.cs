// Stand-in for Android.Content (Context, Intent, PackageManager, Resources): resources read from the app's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";

        public virtual Context ApplicationContext => Application.Context;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual string PackageName => ActivityHost.Manifest.Root.Attribute("package")?.Value;
        public virtual ApplicationInfo ApplicationInfo => PackageManager.GetApplicationInfo(PackageName, 0);
        public virtual Resources Resources => Resources.ForLocale(null);
        public virtual Resources.Theme Theme => new Resources.Theme();
        public virtual Java.IO.File FilesDir
        {
            get { Directory.CreateDirectory(ActivityHost.FilesDirectory); return new Java.IO.File(ActivityHost.FilesDirectory, ""); }
        }

        /// <summary>
        /// Only these two service names give a service here; every other name, including ones
        /// Android provides, gives null.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            NotificationService => NotificationManager.Instance,
            InputMethodService => new Views.InputMethods.InputMethodManager(),
            _ => null
        };

        public virtual void StartActivity(Intent intent) => ActivityHost.StartActivity(this, intent, -1);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        /// <summary>
        /// The resource id is ignored and no theme is applied, whereas Android sets the context's
        /// base theme from it.
        /// </summary>
        public virtual void SetTheme(int resid) { }
        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) => new ConfigurationContext(this, overrideConfiguration);
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        class ConfigurationContext : ContextWrapper
        {
            readonly Resources resources;
            public ConfigurationContext(Context baseContext, Configuration configuration) : base(baseContext)
            {
                resources = Resources.ForLocale(configuration.Locale);
            }
            public override Resources Resources => resources;
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }

        public Context BaseContext { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000, ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000, ClearTask = 0x8000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) : this(action) { Data = uri; }
        /// <summary>
        /// The package context is ignored, and only the target class is kept; Android also records
        /// the calling package in the intent's component.
        /// </summary>
        public Intent(Context packageContext, Type type) { TargetType = type; }

        // The activity class an explicit intent names (a ComponentName on Android).
        public Type TargetType { get; set; }
        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public string Type { get; set; }
        public string Package { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; } = new Bundle();

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetData(Net.Uri data) { Data = data; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }

        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, double value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Extras.Put(name, value); return this; }

        public string GetStringExtra(string name) => Extras.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => Extras.GetDouble(name, defaultValue);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras.Put(ExtraIntent, target);
            chooser.Extras.Put(ExtraTitle, title);
            return chooser;
        }

        public override string ToString() =>
            string.Join(" ", new[] { Action, TargetType?.Name, Data?.ToString(), Type }.Where(s => s != null)) + " " + Extras;
    }

    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>
        /// The package name is not checked, so any name gives this app's manifest data, whereas
        /// Android throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            var info = new ApplicationInfo();
            if ((flags & PackageInfoFlags.MetaData) != 0)
            {
                info.MetaData = new Bundle();
                XNamespace android = "http://schemas.android.com/apk/res/android";
                foreach (var meta in ActivityHost.Manifest.Descendants("application").Elements("meta-data"))
                    info.MetaData.Put((string)meta.Attribute(android + "name"), (string)meta.Attribute(android + "value"));
            }
            return info;
        }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public Bundle MetaData { get; internal set; }
        /// <summary>
        /// A fixed user id, whereas Android gives the id assigned to the app when it is installed.
        /// </summary>
        public int Uid => 10123;
    }

    [Flags]
    public enum PackageInfoFlags { MetaData = 128 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o) { Locale = o?.Locale; }

        public Java.Util.Locale Locale { get; set; }
        public void SetLocale(Java.Util.Locale loc) { Locale = loc; }
    }

    // The app's resources: ids map to names through the app's generated Resource class.
    public class Resources : Java.Lang.Object
    {
        static readonly Dictionary<string, Resources> byLocale = new Dictionary<string, Resources>();
        static Dictionary<int, (string kind, string name)> names;
        static Dictionary<(string, string), int> ids;
        readonly Dictionary<string, XElement> values = new Dictionary<string, XElement>();

        Resources(Java.Util.Locale locale)
        {
            Configuration = new Configuration { Locale = locale ?? Java.Util.Locale.Default };
            // Default values first, then the locale's own folder overrides them.
            foreach (var folder in new[] { "values", "values-" + Configuration.Locale.Language })
            {
                var dir = Path.Combine(ActivityHost.ResourcesDirectory, folder);
                if (!Directory.Exists(dir)) continue;
                foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                    foreach (var e in XDocument.Load(file).Root.Elements())
                        values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = e;
            }
        }

        internal static Resources ForLocale(Java.Util.Locale locale)
        {
            var key = (locale ?? Java.Util.Locale.Default).Language;
            lock (byLocale)
            {
                if (!byLocale.TryGetValue(key, out var res)) byLocale[key] = res = new Resources(locale);
                return res;
            }
        }

        static void LoadIds()
        {
            if (names != null) return;
            var type = (ActivityHost.AppAssembly ?? throw new InvalidOperationException("ActivityHost.AppAssembly is not set")).GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            var n = new Dictionary<int, (string, string)>();
            var i = new Dictionary<(string, string), int>();
            foreach (var nested in type.GetNestedTypes())
                foreach (var f in nested.GetFields().Where(f => f.FieldType == typeof(int)))
                {
                    var kind = nested.Name.ToLowerInvariant();
                    var value = (int)f.GetValue(null);
                    n.TryAdd(value, (kind, f.Name));
                    i[(kind, f.Name)] = value;
                }
            ids = i;
            names = n;
        }

        internal static (string kind, string name) Lookup(int id)
        {
            LoadIds();
            if (!names.TryGetValue(id, out var entry)) throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return entry;
        }

        internal static int IdOf(string kind, string name)
        {
            LoadIds();
            return ids.TryGetValue((kind, name), out var id) ? id : 0;
        }

        // "@string/x", "@+id/x", "@drawable/x" -> the id of that entry.
        internal static int IdOfReference(string reference)
        {
            var m = Regex.Match(reference ?? "", @"^@\+?(?:android:)?(\w+)/(\w+)$");
            return m.Success ? IdOf(m.Groups[1].Value == "style" ? "style" : m.Groups[1].Value, m.Groups[2].Value) : 0;
        }

        internal static string FileOf(string folder, string name)
        {
            foreach (var dir in Directory.Exists(ActivityHost.ResourcesDirectory)
                ? Directory.GetDirectories(ActivityHost.ResourcesDirectory, folder + "*").OrderBy(d => d.Length) : Enumerable.Empty<string>())
            {
                var file = Directory.GetFiles(dir, name + ".*").FirstOrDefault();
                if (file != null) return file;
            }
            return null;
        }

        // The file behind a layout, menu, xml, drawable or mipmap id; a missing file throws.
        internal static string FileOf(int id)
        {
            var (kind, name) = Lookup(id);
            return FileOf(kind, name) ?? throw new NotFoundException($"Resource ID #0x{id:x} ({kind}/{name}): no file");
        }

        internal static XElement LoadXml(int id) => XDocument.Load(FileOf(id)).Root;

        public Configuration Configuration { get; }
        public Util.DisplayMetrics DisplayMetrics => ActivityHost.DisplayMetrics;

        XElement Value(int id, params string[] elements)
        {
            var (kind, name) = Lookup(id);
            foreach (var element in elements)
                if (values.TryGetValue(element + "/" + name, out var e)) return e;
            throw new NotFoundException($"Resource ID #0x{id:x} ({kind}/{name}): no value");
        }

        internal string Text(string reference)
        {
            if (reference == null || !reference.StartsWith("@")) return reference;
            return Unescape(Value(IdOfReference(reference), "string").Value);
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length > 1 && s[0] == '"' && s[^1] == '"') s = s[1..^1];
            return Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
        }

        public string GetString(int id) => Unescape(Value(id, "string").Value);

        /// <summary>
        /// Android formats with Java's String.format, which handles width, precision and %%; here
        /// only bare %s, %d and %f (optionally positional) are replaced, and anything else stays in
        /// the text as written.
        /// </summary>
        public string GetString(int id, params Java.Lang.Object[] formatArgs)
        {
            var format = GetString(id);
            var next = 0;
            // Java's %s, %d and %1$s placeholders.
            return Regex.Replace(format, @"%(?:(\d+)\$)?[sdf]", m => m.Groups[1].Success
                ? formatArgs[int.Parse(m.Groups[1].Value) - 1]?.ToString() : formatArgs[next++]?.ToString());
        }

        public string[] GetStringArray(int id) => Value(id, "string-array", "array").Elements("item").Select(e => Unescape(e.Value)).ToArray();

        /// <summary>
        /// The theme argument is ignored, so a color that refers to a theme attribute cannot
        /// resolve as it would on Android.
        /// </summary>
        public Graphics.Color GetColor(int id, Theme theme) => Graphics.Color.ParseColor(Value(id, "color").Value.Trim());

        public string GetResourceEntryName(int resid) => Lookup(resid).name;

        /// <summary>
        /// The package argument is ignored and only type and name are matched; Android also accepts
        /// a fully qualified "package:type/name" in the name.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => IdOf(defType, name);

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme : Java.Lang.Object
        {
            /// <summary>
            /// Always reports failure and leaves the value untouched, whereas Android looks the
            /// attribute up in the theme and returns true when found.
            /// </summary>
            public bool ResolveAttribute(int resid, Util.TypedValue outValue, bool resolveRefs) => false;
        }
    }
}
