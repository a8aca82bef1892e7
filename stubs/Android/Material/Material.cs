// Stand-in for Google.Android.Material: floating action button, tabs, navigation view, chips, bottom sheet.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Tabs
{
    // Tabs come from <TabItem> children or AddTab; the first one added is selected.
    public class TabLayout : HorizontalScrollView
    {
        public const int GravityFill = 0;
        public const int GravityCenter = 1;
        readonly List<Tab> tabs = new List<Tab>();
        Tab selected;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// This stub only stores the value; the real TabLayout lays its tabs out again when it
        /// changes.
        /// </summary>
        public int TabGravity { get; set; }
        public int TabCount => tabs.Count;
        public int SelectedTabPosition => selected?.Position ?? -1;

        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;
        public event EventHandler<TabReselectedEventArgs> TabReselected;

        public Tab NewTab() => new Tab(this);
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

        public void AddTab(Tab tab)
        {
            tab.Position = tabs.Count;
            tabs.Add(tab);
            if (selected == null) SelectTab(tab);
        }

        public override void AddView(View child)
        {
            if (child is TabItem item) AddTab(NewTab().SetText(item.Text));
            else base.AddView(child);
        }

        internal void SelectTab(Tab tab)
        {
            if (tab == selected) { TabReselected?.Invoke(this, new TabReselectedEventArgs(tab)); return; }
            var old = selected;
            selected = tab;
            if (old != null) TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old));
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }

        public class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            internal Tab(TabLayout parent) { this.parent = parent; }

            public string Text { get; private set; }
            public int Position { get; internal set; }
            public bool IsSelected => parent.selected == this;

            public Tab SetText(string text) { Text = text; return this; }
            public void Select() => parent.SelectTab(this);
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }

        public class TabUnselectedEventArgs : EventArgs
        {
            public TabUnselectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }

        public class TabReselectedEventArgs : EventArgs
        {
            public TabReselectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }
    }

    public class TabItem : View
    {
        public TabItem(Context context) : base(context) { }

        public string Text { get; private set; }

        /// <summary>
        /// This stub reads only the text attribute; the real TabItem also takes an icon and a
        /// custom layout.
        /// </summary>
        internal override void Inflated(Func<string, string> attr, Resources res)
        {
            base.Inflated(attr, res);
            Text = res.Text(attr("text"));
        }
    }
}

namespace Google.Android.Material.Navigation
{
    // The menu comes from app:menu, the header from app:headerLayout; the device picks items.
    public class NavigationView : FrameLayout
    {
        IOnNavigationItemSelectedListener listener;

        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IMenu Menu { get; } = MenuInflater.Create();
        public int HeaderCount { get; private set; }

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);

        public View InflateHeaderView(int res)
        {
            var header = LayoutInflater.From(Context).Inflate(res, null);
            AddView(header, HeaderCount++);
            return header;
        }

        public View GetHeaderView(int index) => index < HeaderCount ? GetChildAt(index) : null;

        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => this.listener = listener;

        public bool PerformItemClick(int itemId)
        {
            var item = Menu.FindItem(itemId);
            return item != null && item.IsVisible && listener?.OnNavigationItemSelected(item) == true;
        }

        internal override void Inflated(Func<string, string> attr, Resources res)
        {
            base.Inflated(attr, res);
            if (attr("menu") != null) InflateMenu(Resources.IdOfReference(attr("menu")));
            if (attr("headerLayout") != null) InflateHeaderView(Resources.IdOfReference(attr("headerLayout")));
        }

        public interface IOnNavigationItemSelectedListener
        {
            bool OnNavigationItemSelected(IMenuItem menuItem);
        }
    }
}

namespace Google.Android.Material.Button
{
    public class MaterialButton : global::Android.Widget.Button
    {
        public MaterialButton(Context context) : base(context) { }
    }
}

namespace Google.Android.Material.Chip
{
    public class ChipGroup : ViewGroup
    {
        public ChipGroup(Context context) : base(context) { }
    }
}

namespace Google.Android.Material.BottomSheet
{
    /// <summary>
    /// This stub adds nothing to DialogFragment, so it shows as a plain dialog; the real class
    /// builds a bottom sheet dialog.
    /// </summary>
    public class BottomSheetDialogFragment : AndroidX.Fragment.App.DialogFragment { }
}
