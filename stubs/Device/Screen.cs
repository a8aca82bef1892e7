// Device stand-in: the screen as text (activity, shown views, list rows, maps, charts, dialogs, and what appeared since the last input).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Gms.Maps;
using Android.Views;
using Android.Widget;
using AndroidX.Preference;
using AndroidX.SwipeRefreshLayout.Widget;
using Com.Syncfusion.Charts;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;

namespace VellaTec.Device
{
    public partial class Phone
    {
        const int MaxRows = 30;
        int toastsSeen, notificationsSeen, intentsSeen, crashesSeen;
        Dictionary<int, GoogleMap> maps;

        string Render()
        {
            var sb = new StringBuilder();
            foreach (var n in notes) sb.AppendLine("? " + n);
            notes.Clear();
            if (passed.Count > 1) sb.AppendLine("(passed " + string.Join(", ", passed.SkipLast(1)) + ")");
            passed.Clear();
            var activity = ActivityHost.Current;
            sb.Append("== ").AppendLine(activity == null ? "(no activity: the app is closed)"
                : activity.GetType().Name + (ActivityHost.Activities.Count > 1 ? "   back: " + string.Join(" < ", ActivityHost.Activities.Reverse().Skip(1).Select(a => a.GetType().Name)) : ""));
            maps = Fragments().OfType<SupportMapFragment>().GroupBy(f => f.Id).ToDictionary(g => g.Key, g => g.Last().Map);
            Tree(sb, activity?.Window.DecorView, 1);
            foreach (var settings in Fragments().OfType<PreferenceFragmentCompat>().Where(f => f.PreferenceScreen != null))
            {
                sb.AppendLine("  preferences:");
                Preferences(sb, settings.PreferenceScreen, 2);
            }
            foreach (var window in ActivityHost.Windows.ToList())
            {
                if (window is Dialog dialog) { sb.AppendLine("dialog " + dialog.GetType().Name + ":"); Tree(sb, dialog.Window.DecorView, 1); }
                else if (window is PopupWindow popup) { sb.AppendLine("popup:"); Tree(sb, popup.ContentView, 1); }
                else if (window is PopupMenu menu) { sb.AppendLine("popup menu:"); Menu(sb, menu.Menu, 1); }
            }
            foreach (var t in ActivityHost.Toasts.ToList().Skip(toastsSeen)) sb.AppendLine("toast: " + t);
            toastsSeen = ActivityHost.Toasts.Count;
            var notifications = ActivityHost.Notifications.ToList();
            for (var i = notificationsSeen; i < notifications.Count; i++) sb.AppendLine($"notification {i}: {notifications[i]}" + (notifications[i].GroupSummary ? " (group summary)" : ""));
            notificationsSeen = notifications.Count;
            foreach (var intent in ActivityHost.OutsideIntents.ToList().Skip(intentsSeen)) sb.AppendLine($"opened: {intent.Action?.Substring(intent.Action.LastIndexOf('.') + 1)} {intent.Data} {intent.Type} {intent.Extras}".Replace(" {}", "").Replace("  ", " "));
            intentsSeen = ActivityHost.OutsideIntents.Count;
            foreach (var e in Crashes.Skip(crashesSeen))
                sb.AppendLine("crash: " + string.Join(Environment.NewLine + "   ", e.ToString().Split('\n').Select(l => l.TrimEnd()).Where(l => !l.Contains(" System.") && !l.Contains(" Microsoft.")).Take(6)));
            crashesSeen = Crashes.Count;
            if (!Idle) sb.AppendLine($"(still busy after {TimeoutMilliseconds / 1000} s)");
            return sb.ToString().TrimEnd();
        }

        void Tree(StringBuilder sb, View view, int depth)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return;
            // Layouts without an id only group: their children are printed in their place.
            var plain = view.Id == 0 && new[] { typeof(LinearLayout), typeof(RelativeLayout), typeof(FrameLayout), typeof(ScrollView) }.Contains(view.GetType());
            if (!plain)
            {
                sb.Append(' ', depth * 2).AppendLine(Describe(view));
                Details(sb, view, depth + 1);
            }
            if (view is ViewGroup group && !(view is AdapterView))
                for (var i = 0; i < group.ChildCount; i++) Tree(sb, group.GetChildAt(i), plain ? depth : depth + 1);
        }

        static string Describe(View view)
        {
            var s = new StringBuilder(view.GetType().Name);
            if (view.Id != 0) s.Append(" #").Append(Name(view.Id));
            if (view is CompoundButton c) s.Append(c.Checked ? " [x]" : " [ ]");
            if (view is TextView t)
            {
                if (t.Text != "") s.Append(' ').Append(Quote(t.Text));
                else if (t.Hint != null) s.Append(" hint ").Append(Quote(t.Hint));
            }
            if (view is ImageView i)
            {
                if (i.ImageResource != 0) s.Append(" img=").Append(Name(i.ImageResource));
                else if (i.ImageBitmap != null) s.Append($" bitmap {i.ImageBitmap.Width}x{i.ImageBitmap.Height}");
            }
            if (view is AbsSpinner spinner && spinner.SelectedItemPosition >= 0 && spinner.SelectedItemPosition < spinner.Count)
                s.Append(" selected ").Append(spinner.SelectedItemPosition).Append(' ').Append(Quote(RowText(spinner.Adapter.GetView(spinner.SelectedItemPosition, null, spinner))));
            if (view is TabLayout tabs)
                for (var n = 0; n < tabs.TabCount; n++) s.Append(n == 0 ? " tabs:" : ",").Append($" {n} {Quote(tabs.GetTabAt(n).Text)}").Append(tabs.GetTabAt(n).IsSelected ? "*" : "");
            if (view is SwipeRefreshLayout r && r.Refreshing) s.Append(" refreshing");
            if (view is DatePicker d) s.Append($" {d.Year:0000}-{d.Month + 1:00}-{d.DayOfMonth:00}");
            if (view is TimePicker tp) s.Append($" {tp.Hour:00}:{tp.Minute:00}");
            if (!view.Enabled) s.Append(" disabled");
            return s.ToString();
        }

        void Details(StringBuilder sb, View view, int depth)
        {
            var indent = new string(' ', depth * 2);
            if (view is AbsListView list && list.Adapter != null)
            {
                for (var i = 0; i < Math.Min(list.Count, MaxRows); i++)
                {
                    sb.Append(indent).AppendLine($"[{i}]");
                    // Rows come from the adapter, up to MaxRows, whether or not they would fit;
                    // Android lays out only the rows that fit the list's height.
                    try { Tree(sb, list.Adapter.GetView(i, null, list), depth + 1); }
                    catch (Exception e) { Crash(e); }
                }
                if (list.Count > MaxRows) sb.Append(indent).AppendLine($"... {list.Count - MaxRows} more rows");
            }
            if (view is AutoCompleteTextView auto && auto.Adapter?.Count > 0 && !completed.Contains(auto))
                for (var i = 0; i < Math.Min(auto.Adapter.Count, MaxRows); i++) sb.Append(indent).AppendLine($"suggestion {i}: {auto.Adapter.GetItem(i)}");
            if (view is NavigationView nav) Menu(sb, nav.Menu, depth);
            if (view is SfChart chart)
            {
                foreach (var series in chart.Series)
                    sb.Append(indent).AppendLine($"series {series.GetType().Name} {Quote(series.Label ?? series.Name ?? "")} {series.ItemsSource?.Cast<object>().Count() ?? 0} points"
                        + (series.Visibility != Visibility.Visible ? " hidden" : ""));
                if (chart.TrackballIndex >= 0) sb.Append(indent).AppendLine("trackball at " + chart.TrackballIndex);
            }
            if (maps.Remove(view.Id, out var map)) Map(sb, map, indent);
        }

        static void Map(StringBuilder sb, GoogleMap map, string indent)
        {
            var c = map.CameraPosition;
            sb.Append(indent).AppendLine(FormattableString.Invariant($"map camera {c.Target.Latitude:0.####},{c.Target.Longitude:0.####} zoom {c.Zoom:0.#}"));
            foreach (var m in map.Markers.Take(MaxRows))
                sb.Append(indent).AppendLine(FormattableString.Invariant($"marker {m.Id} {m.Position.Latitude:0.####},{m.Position.Longitude:0.####}")
                    + (m.Icon?.ResourceId > 0 ? " icon=" + Name(m.Icon.ResourceId) : m.Icon?.Bitmap != null ? $" icon {m.Icon.Bitmap.Width}x{m.Icon.Bitmap.Height}" : "")
                    + (m.Rotation != 0 ? FormattableString.Invariant($" rotated {m.Rotation:0}") : ""));
            foreach (var p in map.Polylines.Take(MaxRows))
                sb.Append(indent).AppendLine($"polyline {p.Id} {p.Points.Count} points color #{p.Color:X8}" + (p.Clickable ? " clickable" : ""));
            foreach (var o in map.Circles.Take(MaxRows))
                sb.Append(indent).AppendLine(FormattableString.Invariant($"circle {o.Id} {o.Center.Latitude:0.####},{o.Center.Longitude:0.####} radius {o.Radius:0} m"));
            var more = map.Markers.Count + map.Polylines.Count + map.Circles.Count - map.Markers.Take(MaxRows).Count() - map.Polylines.Take(MaxRows).Count() - map.Circles.Take(MaxRows).Count();
            if (more > 0) sb.Append(indent).AppendLine($"... {more} more objects");
            foreach (var t in map.TileOverlays.Where(t => t.Visible))
                sb.Append(indent).AppendLine($"tiles {t.Id}" + (t.TileKey == null ? "" : $" tile {t.TileKey}: " + (t.Tile == null ? "none" : $"{t.Tile.Width}x{t.Tile.Height} {t.Tile.Data?.Length ?? 0} bytes")));
            var hidden = map.TileOverlays.Count(t => !t.Visible);
            if (hidden > 0) sb.Append(indent).AppendLine($"({hidden} hidden tile overlays)");
        }

        static void Menu(StringBuilder sb, IMenu menu, int depth)
        {
            for (var i = 0; i < menu.Size(); i++)
            {
                var item = menu.GetItem(i);
                if (!item.IsVisible) continue;
                sb.Append(' ', depth * 2).AppendLine($"item #{Name(item.ItemId)} {Quote(item.TitleFormatted ?? "")}");
            }
        }

        static void Preferences(StringBuilder sb, PreferenceGroup group, int depth)
        {
            for (var i = 0; i < group.PreferenceCount; i++)
            {
                var p = group.GetPreference(i);
                if (!p.Visible) continue;
                var value = p switch { ListPreference l => Quote(l.Entry ?? l.Value ?? ""), TwoStatePreference t => t.Checked ? "[x]" : "[ ]", EditTextPreference e => Quote(e.Text ?? ""), _ => null };
                sb.Append(' ', depth * 2).AppendLine($"{p.GetType().Name} {p.Key} {Quote(p.Title ?? "")}" + (value != null ? " = " + value : "") + (p.Enabled ? "" : " disabled"));
                if (p is PreferenceGroup g) Preferences(sb, g, depth + 1);
            }
        }

        static string RowText(View row) => (row as TextView)?.Text ?? Walk(row).OfType<TextView>().FirstOrDefault()?.Text ?? "";

        static string Quote(string text)
        {
            text = text.Replace("\n", "\\n");
            return "\"" + (text.Length > 100 ? text.Substring(0, 97) + "..." : text) + "\"";
        }
    }
}
