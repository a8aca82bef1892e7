// Stand-in for Android.Widget: widgets holding their state and raising their events, adapters, filters, popups, toasts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual string Text { get => text; set => text = value ?? ""; }
        public string Hint { get; set; }
        public Typeface Typeface { get; private set; } = Typeface.Default;
        public TypefaceStyle TypefaceStyle { get; private set; }

        public void SetText(int resid) => Text = Context.Resources.GetString(resid);
        public void SetText(int resid, BufferType type) => SetText(resid);
        public void SetText(string text, BufferType type) => Text = text;
        public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = tf; TypefaceStyle = style; }

        internal override void Inflated(Func<string, string> attr, Resources res)
        {
            base.Inflated(attr, res);
            if (attr("text") != null) text = res.Text(attr("text"));
            if (attr("hint") != null) Hint = res.Text(attr("hint"));
        }

        public enum BufferType { Normal, Spannable, Editable }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AutoCompleteTextView : EditText
    {
        bool blockCompletion;

        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int Threshold { get; set; } = 2;
        public IListAdapter Adapter { get; set; }
        public int ListSelection { get; set; }

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        // Text changes run the adapter's filter, as typing does.
        public override string Text
        {
            get => base.Text;
            set
            {
                base.Text = value;
                if (!blockCompletion && Adapter is IFilterable f && Text.Length >= Threshold) f.Filter.InvokeFilter(Text);
            }
        }

        // Picks the suggestion at ListSelection: its text replaces the typed one, then ItemClick.
        public void PerformCompletion()
        {
            blockCompletion = true;
            base.Text = Adapter.GetItem(ListSelection)?.ToString();
            blockCompletion = false;
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, null, ListSelection, ListSelection));
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            // Returns false when disabled and always true otherwise. Android's CompoundButton
            // toggles regardless of Enabled and returns whether a click listener handled the
            // click.
            if (!Enabled) return false;
            Toggle();
            base.PerformClick();
            return true;
        }

        internal override void Inflated(Func<string, string> attr, Resources res)
        {
            base.Inflated(attr, res);
            if (attr("checked") != null) isChecked = attr("checked") == "true";
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        // The drawable or mipmap id shown (0 for a bitmap or none).
        public int ImageResource { get; private set; }
        public Bitmap ImageBitmap { get; private set; }

        public void SetImageResource(int resId)
        {
            if (resId != 0) Resources.FileOf(resId);
            ImageResource = resId;
            ImageBitmap = null;
        }

        public void SetImageBitmap(Bitmap bm)
        {
            ImageBitmap = bm;
            ImageResource = 0;
        }

        internal override void Inflated(Func<string, string> attr, Resources res)
        {
            base.Inflated(attr, res);
            var src = attr("src") ?? attr("srcCompat");
            if (src != null) SetImageResource(Resources.IdOfReference(src));
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public interface IFilterable
    {
        Filter Filter { get; }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public event EventHandler DataSetChanged;
        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    public abstract class ArrayAdapter : BaseAdapter, IFilterable
    {
        readonly int resource;
        int dropDownResource;
        Filter filter;

        protected ArrayAdapter(Context context, int resource)
        {
            Context = context;
            this.resource = dropDownResource = resource;
        }

        public Context Context { get; }
        public virtual Filter Filter => filter ??= new ArrayFilter(this);
        public override long GetItemId(int position) => position;
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(ItemAt(position));
        internal abstract object ItemAt(int position);
        internal abstract void SetFiltered(string prefix);

        public void SetDropDownViewResource(int resource) => dropDownResource = resource;
        public abstract void Clear();

        /// <summary>
        /// A new row is inflated on every call and convertView is ignored. Android's ArrayAdapter
        /// reuses a non-null convertView.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) => Row(resource, position, parent);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Row(dropDownResource, position, parent);

        // The layout's TextView (the root, or the first one in it) shows the item's text.
        View Row(int layout, int position, ViewGroup parent)
        {
            var view = LayoutInflater.From(Context).Inflate(layout, parent, false);
            // Falls back to the first TextView anywhere in the layout. With only a layout
            // resource, Android requires the root itself to be a TextView and throws
            // IllegalStateException otherwise.
            var text = view as TextView ?? First<TextView>(view);
            if (text != null) text.Text = ItemAt(position)?.ToString();
            return view;
        }

        static T First<T>(View view) where T : View =>
            view as T ?? (view is ViewGroup g ? Enumerable.Range(0, g.ChildCount).Select(i => First<T>(g.GetChildAt(i))).FirstOrDefault(v => v != null) : null);

        class ArrayFilter : Filter
        {
            readonly ArrayAdapter adapter;
            public ArrayFilter(ArrayAdapter adapter) { this.adapter = adapter; }
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint) => new FilterResults { Values = new Java.Lang.String(constraint?.ToString()) };
            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results) => adapter.SetFiltered(results.Values?.ToString());
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        readonly List<T> all;
        List<T> shown;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId)
        {
            all = shown = objects.ToList();
        }

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, (IList<T>)objects) { }

        public override int Count => shown.Count;
        public new T GetItem(int position) => shown[position];
        internal override object ItemAt(int position) => shown[position];

        public void Add(T item)
        {
            // While a filter is applied, the item goes into both lists, so it shows at once.
            // Android's ArrayAdapter adds it only to the unfiltered list, and it appears after the
            // next filtering.
            if (shown != all) shown.Add(item);
            all.Add(item);
            NotifyDataSetChanged();
        }

        public override void Clear()
        {
            all.Clear();
            shown = all;
            NotifyDataSetChanged();
        }

        internal override void SetFiltered(string prefix)
        {
            // Only the whole text is matched as a prefix. Android's ArrayAdapter filter also keeps
            // an item when any space-separated word in it starts with the prefix. For example,
            // with "o", "New York" is kept on Android and dropped here.
            shown = string.IsNullOrEmpty(prefix) ? all
                : all.Where(i => i?.ToString().StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase) == true).ToList();
            NotifyDataSetChanged();
        }
    }

    // Filtering runs off the UI thread, publishing runs on it, as on Android.
    public abstract class Filter : Java.Lang.Object
    {
        protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);
        protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);

        /// <summary>
        /// Every call runs its own filtering, and results are published in completion order.
        /// Android's Filter drops requests that are still pending when a newer one arrives.
        /// </summary>
        public void InvokeFilter(string constraint)
        {
            var queue = ActivityHost.Queue;
            var text = constraint == null ? null : new Java.Lang.String(constraint);
            queue.OperationStarted();
            Task.Run(() =>
            {
                try
                {
                    var results = PerformFiltering(text);
                    queue.Post(_ => PublishResults(text, results), null);
                }
                finally { queue.OperationCompleted(); }
            });
        }

        public class FilterResults : Java.Lang.Object
        {
            public Java.Lang.Object Values { get; set; }
            public int Count { get; set; }
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal abstract IAdapter RawAdapter { get; }
        public int Count => RawAdapter?.Count ?? 0;
        public int SelectedItemPosition { get; protected set; } = -1;

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        // A long press on a row (Android raises it from the touch handling).
        public bool PerformItemLongClick(View view, int position, long id)
        {
            if (ItemLongClick == null) return false;
            var args = new ItemLongClickEventArgs(this, view, position, id);
            ItemLongClick(this, args);
            return args.Handled;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
            public bool Handled { get; set; } = true;
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override IAdapter RawAdapter => Adapter;
        public virtual T Adapter { get; set; }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override ISpinnerAdapter Adapter
        {
            get => base.Adapter;
            set { base.Adapter = value; SelectedItemPosition = value?.Count > 0 ? 0 : -1; }
        }

        /// <summary>
        /// Only stores the position, with no range check and no item-selected notification. On
        /// Android a selection change is reported to the spinner's item-selected listener.
        /// </summary>
        public void SetSelection(int position) => SelectedItemPosition = position;
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }

        /// <summary>
        /// Year, Month and DayOfMonth start at 0 in this stub. A new Android DatePicker shows the
        /// current date.
        /// </summary>
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }

        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }

        /// <summary>
        /// Hour and Minute start at 0 here. A new Android TimePicker shows the current time.
        /// </summary>
        public int Hour { get; set; }
        public int Minute { get; set; }
        public bool Is24HourView { get; set; }
    }

    // A popup menu read from Resources/menu; the device picks an item.
    public class PopupMenu : Java.Lang.Object
    {
        public PopupMenu(Context context, View anchor, GravityFlags gravity) { Anchor = anchor; }
        public PopupMenu(Context context, View anchor) : this(context, anchor, GravityFlags.NoGravity) { }

        public View Anchor { get; }
        public IMenu Menu { get; } = MenuInflater.Create();

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Show() { if (!ActivityHost.Windows.Contains(this)) ActivityHost.Windows.Add(this); }
        public void Dismiss() => ActivityHost.Windows.Remove(this);

        public void PerformItemClick(int itemId)
        {
            Dismiss();
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(Menu.FindItem(itemId)));
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item) { Item = item; }
            public IMenuItem Item { get; }
            public bool Handled { get; set; } = true;
        }
    }

    public class PopupWindow : Java.Lang.Object
    {
        public PopupWindow(View contentView, int width, int height) { ContentView = contentView; }

        public View ContentView { get; }
        public float Elevation { get; set; }
        public bool IsShowing => ActivityHost.Windows.Contains(this);

        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) { if (!IsShowing) ActivityHost.Windows.Add(this); }
        public void Dismiss() => ActivityHost.Windows.Remove(this);
    }

    public enum ToastLength { Short = 0, Long = 1 }

    // Shown toasts are recorded for the device to print.
    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.Resources.GetString(resId));
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => ActivityHost.RunOnUiThread(() => ActivityHost.Toasts.Add(text));
    }
}
