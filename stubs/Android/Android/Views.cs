// Stand-in for Android.Views: views with state and events, layout inflation from the app's Resources/layout, menus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using AndroidX.Fragment.App;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Top = 48, Bottom = 80, Left = 3, Right = 5, Center = 17, Start = 8388611, End = 8388613 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public float Alpha { get; set; } = 1;
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public Graphics.Color BackgroundColor { get; private set; }
        // Shown: visible itself and every parent up to a window.
        public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown);
        /// <summary>
        /// Every shown view gets one shared token here, so a view with no parent counts as shown.
        /// On Android a view that is not attached to a window is not shown and its WindowToken is
        /// null, whatever its Visibility.
        /// </summary>
        public IBinder WindowToken => IsShown ? Window.Token : null;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        public void SetBackgroundColor(Graphics.Color color) => BackgroundColor = color;
        /// <summary>
        /// Does nothing in this stub. On Android it removes focus from the view, and focus may move
        /// to another view.
        /// </summary>
        public void ClearFocus() { }

        public virtual bool PerformClick()
        {
            // A disabled view raises no Click in this stub. Android's PerformClick calls the click
            // listener whether or not the view is enabled.
            if (!Enabled || Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            if (!Enabled || LongClick == null) return false;
            LongClick(this, new LongClickEventArgs(true));
            // Returns true even when a handler sets Handled to false. On Android the result
            // reports whether the long click was consumed.
            return true;
        }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;

        // Reads the layout attributes the stand-in knows; subclasses add theirs.
        internal string layoutGravity;

        internal virtual void Inflated(Func<string, string> attr, Resources res)
        {
            layoutGravity = attr("layout_gravity") ?? layoutGravity;
            var visibility = attr("visibility");
            if (visibility != null) Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if (attr("enabled") == "false") Enabled = false;
            if (attr("clickable") == "true") Clickable = true;
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount => children.Count;
        /// <summary>
        /// A negative index throws in this stub. Android returns null for any index outside 0 to
        /// ChildCount - 1.
        /// </summary>
        public View GetChildAt(int index) => index < children.Count ? children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1);
        public void AddView(View child, int index)
        {
            // A child that already has a parent is silently moved here. Android throws
            // IllegalStateException when the child still has a parent.
            child.Parent?.RemoveView(child);
            child.Parent = this;
            if (index < 0) children.Add(child); else children.Insert(index, child);
        }
        public void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child); }

        public void RemoveView(View view)
        {
            if (children.Remove(view)) view.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var c in children) c.Parent = null;
            children.Clear();
        }

        internal override View Find(int id) => base.Find(id) ?? children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }
    }

    // The top-level view of an activity or dialog.
    public class Window : Java.Lang.Object
    {
        internal static readonly IBinder Token = new WindowToken();
        View decorView;

        public View DecorView
        {
            get => decorView;
            internal set { decorView = value; if (value != null) value.Parent = null; }
        }

        class WindowToken : IBinder { }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static Dictionary<string, Type> types;
        readonly FragmentManager fragments;

        internal LayoutInflater(Context context, FragmentManager fragments)
        {
            Context = context;
            this.fragments = fragments;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context, (context as FragmentActivity)?.SupportFragmentManager);

        public Context Context { get; }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var xml = Resources.LoadXml(resource);
            if (xml.Name.LocalName == "merge")
            {
                // A merge root is added into root even when attachToRoot is false, and a null root
                // fails with NullReferenceException. Android throws InflateException unless a root
                // is given and attachToRoot is true.
                foreach (var e in xml.Elements()) root.AddView(Build(e, root));
                return root;
            }
            var view = Build(xml, root);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        static string Attr(XElement e, string name) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;

        View Build(XElement e, ViewGroup parent)
        {
            var name = e.Name.LocalName;
            var res = Context.Resources;
            View view;
            if (name == "include")
                view = Inflate(Resources.IdOfReference(Attr(e, "layout")), parent, false);
            else if (name == "fragment" || name.EndsWith("FragmentContainerView") && Attr(e, "name") != null)
                view = fragments.Inflate(FindType(Attr(e, "name") ?? Attr(e, "class"), typeof(Fragment)), Resources.IdOfReference(Attr(e, "id")), Attr(e, "tag"), this, parent);
            else
            {
                var type = FindType(name == "view" ? Attr(e, "class") : name, typeof(View));
                var attrs = new AttributeSet(e);
                view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })?.Invoke(new object[] { Context, attrs })
                    ?? Activator.CreateInstance(type, Context));
            }
            var id = Attr(e, "id");
            if (id != null) view.Id = Resources.IdOfReference(id);
            view.Inflated(a => Attr(e, a), res);
            if (view is ViewGroup group && name != "include")
                foreach (var child in e.Elements()) group.AddView(Build(child, group));
            return view;
        }

        // Element or android:name -> type: plain names in Android.Widget/Android.Views, Java package names otherwise.
        internal static Type FindType(string name, Type baseType)
        {
            if (types == null)
            {
                var all = typeof(View).Assembly.GetTypes().Concat(App.ActivityHost.AppAssembly?.GetTypes() ?? Type.EmptyTypes)
                    .Where(t => !t.IsAbstract && (typeof(View).IsAssignableFrom(t) || typeof(Fragment).IsAssignableFrom(t))).ToList();
                types = new Dictionary<string, Type>();
                foreach (var t in all) types[t.FullName.Replace('+', '.').ToLowerInvariant()] = t;
                foreach (var g in all.GroupBy(t => t.Name.ToLowerInvariant()).Where(g => g.Count() == 1)) types.TryAdd(g.Key, g.Single());
            }
            var n = name.ToLowerInvariant();
            var candidates = n.Contains('.')
                ? new[] { n, n.StartsWith("com.google.android.gms.") ? n.Substring(11) : n.StartsWith("com.") ? n.Substring(4) : n, n.Substring(n.LastIndexOf('.') + 1) }
                : new[] { "android.widget." + n, "android.views." + n };
            foreach (var c in candidates)
                if (types.TryGetValue(c, out var t) && baseType.IsAssignableFrom(t)) return t;
            throw new InflateException("Binary XML file: Error inflating class " + name);
        }

        class AttributeSet : IAttributeSet
        {
            readonly XElement e;
            public AttributeSet(XElement e) { this.e = e; }
            public string GetAttributeValue(string namespaceUri, string attribute) => (string)e.Attribute(XName.Get(attribute, namespaceUri ?? ""));
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        int Size();
        IMenuItem GetItem(int index);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
    }

    // A menu read from Resources/menu.
    class Menu : IMenu
    {
        internal readonly List<MenuItem> items = new List<MenuItem>();

        public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);
        public int Size() => items.Count;
        public IMenuItem GetItem(int index) => items[index];

        internal void Load(XElement xml, Resources res)
        {
            foreach (var e in xml.Elements())
            {
                if (e.Name.LocalName == "group") { Load(e, res); continue; }
                if (e.Name.LocalName != "item") continue;
                var item = new MenuItem
                {
                    ItemId = Resources.IdOfReference(Attr(e, "id")),
                    TitleFormatted = res.Text(Attr(e, "title")),
                    IsVisible = Attr(e, "visible") != "false",
                };
                items.Add(item);
            }
        }

        static string Attr(XElement e, string name) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
    }

    class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; set; }
        public string TitleFormatted { get; set; }
        public bool IsVisible { get; set; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;
        public MenuInflater(Context context) { this.context = context; }

        public void Inflate(int menuRes, IMenu menu) => ((Menu)menu).Load(Resources.LoadXml(menuRes), context.Resources);

        internal static IMenu Create() => new Menu();
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Hides nothing and only reports whether a token was passed. On Android the result tells
        /// whether the soft keyboard was actually hidden.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}
