// Stand-in for AndroidX AppCompat, Preference, SwipeRefreshLayout, DrawerLayout, CardView, CoordinatorLayout and Core.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Fragment.App.FragmentActivity { }

    public abstract class AppCompatDelegate : Java.Lang.Object
    {
        public static bool CompatVectorFromResourcesEnabled { get; set; }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context) { }

        public new class Builder : Java.Lang.Object
        {
            readonly Android.App.AlertDialog.Builder builder;

            public Builder(Context context) { builder = new Android.App.AlertDialog.Builder(context, c => new AlertDialog(c)); }

            public Builder SetTitle(int titleId) { builder.SetTitle(titleId); return this; }
            public Builder SetMessage(int messageId) { builder.SetMessage(messageId); return this; }
            public Builder SetCancelable(bool cancelable) { builder.SetCancelable(cancelable); return this; }
            public Builder SetView(View view) { builder.SetView(view); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { builder.SetPositiveButton(textId, handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { builder.SetNegativeButton(textId, handler); return this; }
            public AlertDialog Create() => (AlertDialog)builder.Create();
            public AlertDialog Show() => (AlertDialog)builder.Show();
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.AppCompat.Content.Res
{
    public static class AppCompatResources
    {
        /// <summary>
        /// Returns a drawable for any id without looking it up. On Android an unknown resource id
        /// throws Resources.NotFoundException.
        /// </summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int resId) => new Android.Graphics.Drawables.ResourceDrawable(resId);
    }
}

namespace AndroidX.Preference
{
    // Preferences persist in the same store as Xamarin.Essentials.Preferences (Android's default shared preferences).
    public class Preference : Java.Lang.Object
    {
        public Preference(Context context) { Context = context; }

        public Context Context { get; }
        public string Key { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;

        public event EventHandler<PreferenceChangeEventArgs> PreferenceChange;

        // A user's choice goes through here first; false keeps the old value.
        public bool CallChangeListener(Java.Lang.Object newValue)
        {
            if (PreferenceChange == null) return true;
            var args = new PreferenceChangeEventArgs(true, this, newValue);
            PreferenceChange(this, args);
            return args.Handled;
        }

        internal virtual void Load(XElement e, Func<string, string> attr)
        {
            var res = Context.Resources;
            Key = attr("key");
            Title = res.Text(attr("title"));
            Summary = res.Text(attr("summary"));
            if (attr("enabled") == "false") Enabled = false;
            if (attr("isPreferenceVisible") == "false") Visible = false;
            if (Key != null && attr("defaultValue") != null && !Preferences.ContainsKey(Key)) SetDefault(res.Text(attr("defaultValue")));
        }

        internal virtual void SetDefault(string value) { }

        public class PreferenceChangeEventArgs : EventArgs
        {
            public PreferenceChangeEventArgs(bool handled, Preference preference, Java.Lang.Object newValue) { Handled = handled; Preference = preference; NewValue = newValue; }

            public bool Handled { get; set; }
            public Preference Preference { get; }
            public Java.Lang.Object NewValue { get; }
        }
    }

    public class PreferenceGroup : Preference
    {
        readonly List<Preference> children = new List<Preference>();

        public PreferenceGroup(Context context) : base(context) { }

        public int PreferenceCount => children.Count;
        public Preference GetPreference(int index) => children[index];
        public void AddPreference(Preference preference) => children.Add(preference);

        public Preference FindPreference(string key) =>
            children.Select(c => c.Key == key ? c : (c as PreferenceGroup)?.FindPreference(key)).FirstOrDefault(p => p != null);

        internal override void Load(XElement e, Func<string, string> attr)
        {
            base.Load(e, attr);
            foreach (var child in e.Elements())
            {
                var name = child.Name.LocalName;
                name = name.Substring(name.LastIndexOf('.') + 1);
                // Only the last segment of the element name is used, and it is looked up in this
                // namespace alone. A custom preference class named by its full package resolves on
                // Android but throws InflateException here.
                var type = typeof(Preference).Assembly.GetType("AndroidX.Preference." + name) ?? throw new InflateException("Error inflating class " + child.Name.LocalName);
                var preference = (Preference)Activator.CreateInstance(type, Context);
                preference.Load(child, a => child.Attributes().FirstOrDefault(x => x.Name.LocalName == a)?.Value);
                children.Add(preference);
            }
        }
    }

    public class PreferenceScreen : PreferenceGroup
    {
        public PreferenceScreen(Context context) : base(context) { }
    }

    public class PreferenceCategory : PreferenceGroup
    {
        public PreferenceCategory(Context context) : base(context) { }
    }

    public class ListPreference : Preference
    {
        public ListPreference(Context context) : base(context) { }

        public string[] GetEntries() => entries;
        public string[] GetEntryValues() => entryValues;
        string[] entries = new string[0], entryValues = new string[0];

        public string Value
        {
            get => Preferences.Get(Key, (string)null);
            set => Preferences.Set(Key, value);
        }

        public string Entry => Array.IndexOf(entryValues, Value) is int i && i >= 0 && i < entries.Length ? entries[i] : null;

        internal override void Load(XElement e, Func<string, string> attr)
        {
            var res = Context.Resources;
            if (attr("entries") != null) entries = res.GetStringArray(Android.Content.Res.Resources.IdOfReference(attr("entries")));
            if (attr("entryValues") != null) entryValues = res.GetStringArray(Android.Content.Res.Resources.IdOfReference(attr("entryValues")));
            base.Load(e, attr);
        }

        internal override void SetDefault(string value) => Value = value;
    }

    public class EditTextPreference : Preference
    {
        public EditTextPreference(Context context) : base(context) { }

        public string Text
        {
            get => Preferences.Get(Key, (string)null);
            set => Preferences.Set(Key, value);
        }

        internal override void SetDefault(string value) => Text = value;
    }

    public class TwoStatePreference : Preference
    {
        public TwoStatePreference(Context context) : base(context) { }

        public bool Checked
        {
            get => Preferences.Get(Key, false);
            set => Preferences.Set(Key, value);
        }

        internal override void SetDefault(string value) => Checked = value == "true";
    }

    public class SwitchPreference : TwoStatePreference
    {
        public SwitchPreference(Context context) : base(context) { }
    }

    public class SwitchPreferenceCompat : TwoStatePreference
    {
        public SwitchPreferenceCompat(Context context) : base(context) { }
    }

    public class CheckBoxPreference : TwoStatePreference
    {
        public CheckBoxPreference(Context context) : base(context) { }
    }

    public abstract class PreferenceFragmentCompat : Fragment.App.Fragment
    {
        public PreferenceScreen PreferenceScreen { get; private set; }

        public abstract void OnCreatePreferences(Bundle savedInstanceState, string rootKey);

        // Reads a preference screen from Resources/xml.
        public void AddPreferencesFromResource(int preferencesResId)
        {
            var xml = Android.Content.Res.Resources.LoadXml(preferencesResId);
            PreferenceScreen ??= new PreferenceScreen(Activity);
            PreferenceScreen.Load(xml, a => xml.Attributes().FirstOrDefault(x => x.Name.LocalName == a)?.Value);
        }

        public Preference FindPreference(string key) => PreferenceScreen?.FindPreference(key);

        /// <summary>
        /// Gives an empty FrameLayout, so no preference rows exist as views in this stub. On
        /// Android the fragment's view lists the preferences of its screen.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new FrameLayout(Activity);

        internal override void CreateView(ViewGroup container)
        {
            // Both arguments are always null here. Android passes the saved state and the root key
            // taken from the fragment's arguments.
            OnCreatePreferences(null, null);
            base.CreateView(container);
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Refreshing { get; set; }

        public event EventHandler Refresh;

        // The user's pull-down gesture.
        public void PerformRefresh()
        {
            if (!Enabled || Refreshing) return;
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    // Closed drawers (children with a layout_gravity) are invisible, as on Android.
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;
        public const int LockModeLockedOpen = 2;
        int lockMode;

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        public override void AddView(View child)
        {
            if (child.layoutGravity != null) child.Visibility = ViewStates.Invisible;
            base.AddView(child);
        }

        View Drawer(int gravity)
        {
            var end = ((Android.Views.GravityFlags)gravity & Android.Views.GravityFlags.End) == Android.Views.GravityFlags.End;
            return Enumerable.Range(0, ChildCount).Select(GetChildAt)
                .FirstOrDefault(c => c.layoutGravity != null && (c.layoutGravity.Contains("end") || c.layoutGravity.Contains("right")) == end);
        }

        public bool IsDrawerOpen(int gravity) => Drawer(gravity)?.Visibility == ViewStates.Visible;
        public int GetDrawerLockMode(int edgeGravity) => lockMode;
        public void SetDrawerLockMode(int lockMode) => this.lockMode = lockMode;

        public void OpenDrawer(int gravity)
        {
            var drawer = Drawer(gravity);
            if (drawer == null || drawer.Visibility == ViewStates.Visible) return;
            drawer.Visibility = ViewStates.Visible;
            // Raised at once in this stub. On Android DrawerOpened comes only after the drawer has
            // finished sliding open.
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawer));
        }

        public void CloseDrawer(int gravity)
        {
            var drawer = Drawer(gravity);
            if (drawer == null || drawer.Visibility != ViewStates.Visible) return;
            drawer.Visibility = ViewStates.Invisible;
            // Reported once the drawer has slid shut, later on the UI queue, as on Android.
            Android.App.ActivityHost.Post(() => DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawer)));
        }

        public class DrawerOpenedEventArgs : EventArgs
        {
            public DrawerOpenedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; }
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            public DrawerClosedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; }
        }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// Builds the URI from the authority and the bare file name only. Android's FileProvider
        /// maps the file through the path roots configured for that authority and keeps its path
        /// below the root.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/" + System.IO.Path.GetFileName(file.Path));
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object { }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context) { }
    }
}
