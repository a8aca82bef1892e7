// Device stand-in: the phone (Android's host part): runs the app on one UI thread, takes inputs and prints the screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Preference;
using AndroidX.SwipeRefreshLayout.Widget;
using Com.Syncfusion.Charts;
using Firebase.Messaging;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;
using Microsoft.AspNetCore.Builder;
using VellaTec.AndroidApp;
using Xamarin.Android.Net;
using Xamarin.Essentials;

namespace VellaTec.Device
{
    public partial class Phone : IDisposable
    {
        static readonly HttpWatch http = new HttpWatch();
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly List<string> notes = new List<string>();
        readonly List<string> passed = new List<string>();
        // Text boxes whose suggestion list was closed by picking one.
        readonly HashSet<View> completed = new HashSet<View>();
        WebApplication api;

        // Device settings default to the Google sign-in stand-in's account and a location in Paris.
        static Phone() => Geolocation.SetLocation(new Location(48.8566, 2.3522));

        public Phone()
        {
            new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true, Name = "main" }.Start();
        }

        public string ApiUrl { get; private set; }
        public int QuietMilliseconds { get; set; } = 400;
        public int TimeoutMilliseconds { get; set; } = 30000;
        // False when the last input hit the time cap before the app was idle.
        public bool Idle { get; private set; }
        public List<Exception> Crashes { get; } = new List<Exception>();
        public Android.App.Activity Activity => ActivityHost.Current;
        public string Screen { get; private set; }

        // Starts the API replacement (unless one answers at the manifest's URL), then the app as Android does.
        public string Start()
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            ApiUrl = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Descendants("meta-data")
                .First(m => (string)m.Attribute(android + "name") == "com.rentetro.vellatec.apiurl").Attribute(android + "value").Value;
            if (!Answers(new Uri(ApiUrl))) api = VellaTecApi.ApiHost.StartAsync(ApiUrl).GetAwaiter().GetResult();
            return OnUi(() => ActivityHost.Launch(typeof(MeltevelApp).Assembly));
        }

        public string Input(string line) => OnUi(() => Do(line.Trim()));

        public void Dispose()
        {
            work.CompleteAdding();
            api?.StopAsync().Wait();
        }

        static bool Answers(Uri uri)
        {
            using var tcp = new TcpClient();
            try { return tcp.ConnectAsync(uri.Host, uri.Port).Wait(1000); }
            catch (AggregateException) { return false; }
        }

        public static void SetLocation(string[] args)
        {
            var a = args.SelectMany(s => s.Split(',', StringSplitOptions.RemoveEmptyEntries)).ToArray();
            Geolocation.SetLocation(a.Length == 1 && a[0] == "none" ? null : new Location(D(a[0]), D(a[1])));
        }

        // Runs the input on the UI thread, then the queue until the app is idle, then prints the screen.
        string OnUi(Action action)
        {
            var done = new TaskCompletionSource<string>();
            work.Add(() =>
            {
                try { action(); }
                catch (InputException e) { notes.Add(e.Message); }
                catch (Exception e) { Crash(e); }
                Settle();
                try { done.SetResult(Screen = Render()); }
                catch (Exception e) { done.SetResult("(screen not readable: " + e + ")"); }
            });
            // Gives up waiting only after TimeoutMilliseconds plus 30 seconds, while Android
            // reports an app as not responding once an input goes unhandled for about 5 seconds.
            return done.Task.Wait(TimeoutMilliseconds + 30000) ? done.Task.Result : "(not responding: the UI thread is blocked)";
        }

        void Crash(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
            Crashes.Add(e);
        }

        // Idle: nothing queued, no async void method, pool work item or app HTTP request in flight, no tile being fetched, then a quiet spell.
        void Settle()
        {
            var queue = ActivityHost.Queue;
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            var shown = ActivityHost.Current;
            while (total.ElapsedMilliseconds < TimeoutMilliseconds)
            {
                bool ran;
                try { ran = queue.RunOne(); }
                catch (Exception e) { Crash(e); ran = true; }
                if (ActivityHost.Current != shown && (shown = ActivityHost.Current) != null) passed.Add(shown.GetType().Name);
                if (ran) { quiet.Restart(); continue; }
                if (queue.PendingOperations > 0 || http.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0 || Maps.Any(m => m.TileOverlays.Any(o => !o.Fetching.IsCompleted))) quiet.Restart();
                else if (quiet.ElapsedMilliseconds >= QuietMilliseconds) { Idle = true; return; }
                Thread.Sleep(5);
            }
            Idle = false;
        }

        void Do(string line)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => i < w.Length ? w[i] : throw new InputException("missing argument " + i + " of " + w[0]);
            string Rest(int i) { Arg(i); return line.Split(' ', i + 1, StringSplitOptions.RemoveEmptyEntries)[i]; }
            GoogleMap map;
            switch (w.Length == 0 ? "" : w[0])
            {
                case "tap": Tap(Find<View>(Rest(1))); break;
                case "hold":
                    if (w.Length > 2) ItemAt(Find<AdapterView>(w[1]), Index(w[2]), (l, row, i) => l.PerformItemLongClick(row, i, i));
                    else if (!Find<View>(Arg(1)).PerformLongClick()) notes.Add("nothing reacts to a long press on " + w[1]);
                    break;
                case "type":
                    var text = Find<TextView>(Arg(1));
                    completed.Remove(text);
                    text.Text = w.Length > 2 ? Rest(2) : "";
                    break;
                case "check": Tap(Find<CompoundButton>(Arg(1))); break;
                case "item":
                    var view = Find<AdapterView>(Arg(1));
                    var index = Index(Arg(2));
                    if (view is AbsSpinner spinner && w.Length < 4) { ItemAt(view, index, null); spinner.SetSelection(index); }
                    // An id in a spinner's row: that view in the open drop-down's row.
                    else ItemAt(view, index, (l, row, i) => w.Length > 3 ? Tap(Walk(l is AbsSpinner s ? s.Adapter.GetDropDownView(i, null, l) : row).FirstOrDefault(v => Name(v.Id) == w[3]) ?? throw new InputException("no " + w[3] + " in row " + i))
                        : l.PerformItemClick(row, i, Adapter(l).GetItemId(i)));
                    break;
                case "choose":
                    var auto = Find<AutoCompleteTextView>(Arg(1));
                    auto.ListSelection = Index(Arg(2));
                    if (auto.ListSelection >= (auto.Adapter?.Count ?? 0)) throw new InputException("no suggestion " + w[2]);
                    completed.Add(auto);
                    auto.PerformCompletion();
                    break;
                case "menu": Menu(Arg(1)); break;
                case "tab":
                    var tabs = w.Length > 2 ? Find<TabLayout>(w[1]) : Targets().OfType<TabLayout>().FirstOrDefault() ?? throw new InputException("no tabs shown");
                    (tabs.GetTabAt(Index(Arg(w.Length > 2 ? 2 : 1))) ?? throw new InputException("no such tab")).Select();
                    break;
                case "answer": Answer(Rest(1)); break;
                case "date":
                    var dateDialog = ActivityHost.Windows.LastOrDefault() as DatePickerDialog ?? throw new InputException("no date picker open");
                    var date = DateTime.ParseExact(Arg(1), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    dateDialog.UpdateDate(date.Year, date.Month - 1, date.Day);
                    dateDialog.GetButton(AlertDialog.ButtonPositive).PerformClick();
                    break;
                case "time":
                    var timeDialog = ActivityHost.Windows.LastOrDefault() as TimePickerDialog ?? throw new InputException("no time picker open");
                    var time = TimeSpan.ParseExact(Arg(1), "h\\:mm", CultureInfo.InvariantCulture);
                    var picker = Walk(timeDialog.Window.DecorView).OfType<TimePicker>().First();
                    picker.Hour = time.Hours;
                    picker.Minute = time.Minutes;
                    timeDialog.GetButton(AlertDialog.ButtonPositive).PerformClick();
                    break;
                case "mapclick": Map().PerformMapClick(new LatLng(D(Arg(1)), D(Arg(2)))); break;
                case "marker": map = Map(); map.PerformMarkerClick(Pick(map.Markers, Arg(1), m => m.Id)); break;
                case "line": map = Map(); map.PerformPolylineClick(Pick(map.Polylines, Arg(1), p => p.Id)); break;
                case "camera":
                    map = Map();
                    map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(D(Arg(1)), D(Arg(2))), w.Length > 3 ? (float)D(w[3]) : map.CameraPosition.Zoom));
                    break;
                case "track": Find<SfChart>(Arg(1)).MoveTrackball(Index(Arg(2))); break;
                case "refresh": (w.Length > 1 ? Find<SwipeRefreshLayout>(w[1]) : Targets().OfType<SwipeRefreshLayout>().FirstOrDefault() ?? throw new InputException("nothing to refresh")).PerformRefresh(); break;
                case "drawer":
                    var drawer = Find<DrawerLayout>(Arg(1));
                    var gravity = (int)(w.Length > 2 && w[2] == "start" ? GravityFlags.Start : GravityFlags.End);
                    if (drawer.IsDrawerOpen(gravity)) drawer.CloseDrawer(gravity);
                    else if (drawer.GetDrawerLockMode(gravity) == DrawerLayout.LockModeLockedClosed) notes.Add("the drawer is locked");
                    else drawer.OpenDrawer(gravity);
                    break;
                case "back": ActivityHost.Back(); break;
                // The launcher icon: the MainLauncher activity in a new task (the app's process lives on).
                case "launch":
                    var main = typeof(MeltevelApp).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                    // The intent carries only NewTask; Android's launcher also gives it the MAIN
                    // action, the LAUNCHER category and FLAG_ACTIVITY_RESET_TASK_IF_NEEDED.
                    ActivityHost.StartActivity(ActivityHost.Application, new Intent(ActivityHost.Application, main).SetFlags(ActivityFlags.NewTask), -1);
                    break;
                case "open": ActivityHost.Deliver(new Intent(Intent.ActionView, Android.Net.Uri.Parse(Arg(1)))); break;
                case "browse": Browse(); break;
                case "push":
                    var data = new Dictionary<string, string>();
                    string key = null;
                    foreach (var part in w.Skip(1))
                        if (part.Contains('=')) { var kv = part.Split('=', 2); data[key = kv[0]] = kv[1]; }
                        else if (key != null) data[key] += " " + part;
                    FirebaseMessagingService.Deliver(data);
                    break;
                case "token": FirebaseMessagingService.DeliverToken(Arg(1)); break;
                case "notif": (Pick(ActivityHost.Notifications, Arg(1), null).ContentIntent ?? throw new InputException("the notification opens nothing")).Send(); break;
                case "location": SetLocation(w.Skip(1).DefaultIfEmpty("none").ToArray()); break;
                case "account": GoogleSignInAccount.DeviceAccount = Arg(1) == "none" ? null : new GoogleSignInAccount(w[1], w.Length > 2 ? Rest(2) : null); break;
                case "offline": Connectivity.SetNetworkAccess(NetworkAccess.None); break;
                case "online": Connectivity.SetNetworkAccess(NetworkAccess.Internet); break;
                case "pref": Pref(Arg(1), w.Length > 2 ? Rest(2) : ""); break;
                case "wait": case "screen": break;
                default: throw new InputException("unknown input: " + line);
            }
        }

        /// <summary>
        /// Goes through PerformClick rather than touch events; Android's performClick calls the
        /// click listener without the enabled and clickable checks that a real touch must pass.
        /// </summary>
        bool Tap(View view)
        {
            if (!view.PerformClick()) notes.Add("nothing reacts to a tap on " + Describe(view));
            return true;
        }

        void ItemAt(AdapterView list, int index, Func<AdapterView, View, int, bool> act)
        {
            if (index >= list.Count) throw new InputException($"{Name(list.Id)} has {list.Count} rows");
            if (act != null && !act(list, Adapter(list).GetView(index, null, list), index)) notes.Add("nothing reacts to row " + index);
        }

        void Menu(string name)
        {
            var id = ActivityHost.Application.Resources.GetIdentifier(name, "id", null);
            if (ActivityHost.Windows.LastOrDefault() is PopupMenu popup)
            {
                if (popup.Menu.FindItem(id) == null) throw new InputException("the menu has no " + name);
                popup.PerformItemClick(id);
                return;
            }
            var nav = Targets().OfType<NavigationView>().FirstOrDefault(n => n.Menu.FindItem(id) != null) ?? throw new InputException("no shown menu has " + name);
            if (!nav.PerformItemClick(id)) notes.Add("nothing reacts to " + name);
        }

        void Answer(string word)
        {
            var dialog = ActivityHost.Windows.LastOrDefault() as Dialog ?? throw new InputException("no dialog open");
            int which = word switch { "ok" or "yes" or "positive" => AlertDialog.ButtonPositive, "no" or "cancel" or "negative" => AlertDialog.ButtonNegative, "neutral" => AlertDialog.ButtonNeutral, _ => 0 };
            var button = which != 0 ? (dialog as AlertDialog)?.GetButton(which) : null;
            Tap(button ?? Find<View>(word));
        }

        void Pref(string key, string value)
        {
            var preference = Fragments().OfType<PreferenceFragmentCompat>().Select(f => f.FindPreference(key)).FirstOrDefault(p => p != null)
                ?? throw new InputException("no shown preference " + key);
            if (!preference.Enabled || !preference.Visible) throw new InputException(key + " can't be changed");
            if (preference is ListPreference list)
            {
                var entry = Array.IndexOf(list.GetEntries(), value);
                if (entry >= 0) value = list.GetEntryValues()[entry];
                if (!list.GetEntryValues().Contains(value)) throw new InputException(key + " takes one of " + string.Join(", ", list.GetEntryValues()));
            }
            if (preference is TwoStatePreference) value = (value == "on" || value == "true" || value == "" && !((TwoStatePreference)preference).Checked).ToString().ToLowerInvariant();
            if (!preference.CallChangeListener(new Java.Lang.String(value))) return;
            if (preference is ListPreference l) l.Value = value;
            else if (preference is TwoStatePreference t) t.Checked = value == "true";
            else if (preference is EditTextPreference e) e.Text = value;
        }

        // The device's browser: loads the last page the app opened, follows redirects, and hands an app link back to the app.
        void Browse()
        {
            var url = ActivityHost.OutsideIntents.LastOrDefault(i => i.Action == Intent.ActionView && i.Data?.Scheme?.StartsWith("http") == true)?.Data.ToString()
                ?? throw new InputException("no web page was opened");
            using var client = new HttpClient(new AndroidClientHandler { AllowAutoRedirect = false });
            for (var hops = 0; hops < 10; hops++)
            {
                var uri = new Uri(url);
                if (!uri.Scheme.StartsWith("http") || Handles(uri))
                {
                    ActivityHost.Deliver(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
                    return;
                }
                HttpResponseMessage response;
                try { response = client.GetAsync(uri).Result; }
                catch (AggregateException e) { notes.Add($"page {url} can't be loaded: {e.InnerException?.Message}"); return; }
                // Only a Location header leads on; a device's browser also follows a page's meta
                // refresh or script redirects, and it would show a page with neither instead of
                // stopping here.
                if (response.Headers.Location == null) { notes.Add($"page {url}: {(int)response.StatusCode} {response.ReasonPhrase}"); return; }
                url = new Uri(uri, response.Headers.Location).ToString();
            }
        }

        /// <summary>
        /// Matches only the action, scheme and host of the filters; Android's intent resolution
        /// also tests categories and the filter's port and path attributes.
        /// </summary>
        static bool Handles(Uri uri) => typeof(MeltevelApp).Assembly.GetTypes().SelectMany(t => t.GetCustomAttributes<IntentFilterAttribute>())
            .Any(f => f.Actions.Contains(Intent.ActionView) && f.DataScheme == uri.Scheme && (f.DataHost == null || f.DataHost == uri.Host));

        // Where inputs go: the open dialog, else a popup and the activity.
        IEnumerable<View> Targets()
        {
            var top = ActivityHost.Windows.LastOrDefault();
            if (top is Dialog dialog) return Walk(dialog.Window.DecorView);
            var views = Walk(ActivityHost.Current?.Window.DecorView);
            return top is PopupWindow popup ? Walk(popup.ContentView).Concat(views) : views;
        }

        // A shown view by id name, else by its text.
        public T Find<T>(string name) where T : View
        {
            var views = Targets().ToList();
            var view = views.FirstOrDefault(v => v.Id != 0 && Name(v.Id) == name)
                ?? views.OfType<TextView>().FirstOrDefault(v => string.Equals(v.Text, name, StringComparison.CurrentCultureIgnoreCase))
                ?? throw new InputException("no shown view " + name);
            return view as T ?? throw new InputException($"{name} is a {view.GetType().Name}");
        }

        static IEnumerable<View> Walk(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible) yield break;
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var v in Walk(group.GetChildAt(i))) yield return v;
        }

        IEnumerable<Fragment> Fragments() => Fragments((ActivityHost.Current as FragmentActivity)?.SupportFragmentManager);

        static IEnumerable<Fragment> Fragments(FragmentManager manager) =>
            manager == null ? Enumerable.Empty<Fragment>() : manager.Fragments.SelectMany(f => Fragments(f.ChildFragmentManager).Prepend(f));

        // Maps whose fragment's place in the layout is shown.
        public IEnumerable<GoogleMap> Maps
        {
            get
            {
                var fragments = Fragments().OfType<SupportMapFragment>().ToList();
                if (fragments.Count == 0) return Enumerable.Empty<GoogleMap>();
                var shown = Walk(ActivityHost.Current?.Window.DecorView).Select(v => v.Id).ToHashSet();
                return fragments.Where(f => shown.Contains(f.Id)).Select(f => f.Map);
            }
        }

        GoogleMap Map() => (ActivityHost.Windows.LastOrDefault() is Dialog ? null : Maps.FirstOrDefault()) ?? throw new InputException("no map shown");

        static IAdapter Adapter(AdapterView list) => list is AbsListView l ? l.Adapter : (list as AbsSpinner)?.Adapter;

        static T Pick<T>(IReadOnlyList<T> items, string key, Func<T, string> id) =>
            (id != null ? items.FirstOrDefault(i => id(i) == key) : default) ?? (int.TryParse(key, out var n) && n >= 0 && n < items.Count ? items[n] : throw new InputException("no " + key));

        static int Index(string s) => int.TryParse(s, out var i) && i >= 0 ? i : throw new InputException("not an index: " + s);

        static double D(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : throw new InputException("not a number: " + s);

        internal static string Name(int id)
        {
            if (id == 0) return null;
            try { return ActivityHost.Application.Resources.GetResourceEntryName(id); }
            catch (Exception) { return "0x" + id.ToString("x"); }
        }

        class InputException : Exception
        {
            public InputException(string message) : base(message) { }
        }

        // Counts the app's HTTP requests in flight (System.Net.Http reports each through its DiagnosticListener).
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            int inFlight;

            public HttpWatch() { DiagnosticListener.AllListeners.Subscribe(this); }

            public int InFlight => Volatile.Read(ref inFlight);

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref inFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref inFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
