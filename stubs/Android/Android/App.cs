// Stand-in for Android.App: activities, application, dialogs, notifications, and the host that runs them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    // What the device sets and drives: the app, its activity stack, the UI queue, and what the app shows outside its screens.
    public static class ActivityHost
    {
        static readonly List<Activity> stack = new List<Activity>();
        static XDocument manifest;

        static string appDirectory;

        // Folder holding Resources/ and AndroidManifest.xml: by default the app assembly's.
        public static string AppDirectory
        {
            get => appDirectory ?? (string.IsNullOrEmpty(AppAssembly?.Location) ? AppContext.BaseDirectory : Path.GetDirectoryName(AppAssembly.Location));
            set => appDirectory = value;
        }
        public static Assembly AppAssembly { get; set; }
        public static string FilesDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "android-host-files");
        public static Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();
        public static UiQueue Queue { get; } = new UiQueue();

        public static Application Application { get; private set; }
        public static IReadOnlyList<Activity> Activities => stack;
        public static Activity Current => stack.LastOrDefault();
        // Open dialogs and popups (Dialog, PopupMenu, PopupWindow), topmost last.
        public static List<Java.Lang.Object> Windows { get; } = new List<Java.Lang.Object>();
        public static List<string> Toasts { get; } = new List<string>();
        public static List<Notification> Notifications { get; } = new List<Notification>();
        // Intents no activity of the app handles (browser, share, chooser...).
        public static List<Intent> OutsideIntents { get; } = new List<Intent>();

        internal static string ResourcesDirectory => Path.Combine(AppDirectory, "Resources");
        internal static XDocument Manifest => manifest ??= XDocument.Load(Path.Combine(AppDirectory, "AndroidManifest.xml"));

        // Does what Android does for an installed app: the [Application] class, then the MainLauncher activity.
        public static void Launch(Assembly app)
        {
            AppAssembly = app;
            Queue.Install();
            var appType = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
            Application = appType == null ? new Application()
                : (Application)Activator.CreateInstance(appType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
            Application.OnCreate();
            var main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            StartActivity(Application, new Intent(Application, main), -1);
        }

        public static void Post(Action action) => Queue.Post(_ => action(), null);

        public static void RunOnUiThread(Action action)
        {
            if (Queue.IsUiThread) action(); else Post(action);
        }

        public static void StartActivity(Context from, Intent intent, int requestCode) => Post(() =>
        {
            var type = intent.TargetType ?? Resolve(intent);
            if (type == null) OutsideIntents.Add(intent);
            else Start(from as Activity, intent, type, requestCode);
        });

        // An activity whose [IntentFilter] names the intent's action (and the data's scheme, host and path, when given).
        static Type Resolve(Intent intent) => AppAssembly?.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
            && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)
                && (f.DataScheme == null || f.DataScheme == intent.Data?.Scheme)
                && (f.DataHost == null || f.DataHost == intent.Data?.Host)
                && (f.DataPathPrefix == null || intent.Data?.Path?.StartsWith(f.DataPathPrefix) == true)));

        static void Start(Activity caller, Intent intent, Type type, int requestCode)
        {
            var previous = Current;
            var cleared = new List<Activity>();
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask | ActivityFlags.NewTask))
                cleared.AddRange(stack);
            else if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && stack.Any(a => a.GetType() == type))
                cleared.AddRange(stack.Skip(stack.FindLastIndex(a => a.GetType() == type)));
            previous?.MoveTo(Activity.Started);
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            if (requestCode >= 0) { activity.caller = caller; activity.requestCode = requestCode; }
            stack.Add(activity);
            activity.MoveTo(Activity.Resumed);
            foreach (var a in cleared.AsEnumerable().Reverse()) Destroy(a);
            if (previous != null && stack.Contains(previous))
            {
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true || previous.Intent.Flags.HasFlag(ActivityFlags.NoHistory))
                    Destroy(previous);
                else
                    previous.MoveTo(Activity.Created);
            }
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            activity.IsFinishing = true;
            Post(() =>
            {
                if (!stack.Contains(activity)) return;
                var wasTop = activity == Current;
                activity.MoveTo(Activity.Started);
                stack.Remove(activity);
                if (activity.caller != null && stack.Contains(activity.caller))
                    activity.caller.pendingResults.Add((activity.requestCode, activity.resultCode, activity.resultData));
                if (wasTop) Current?.MoveTo(Activity.Resumed);
                activity.Destroy();
            });
        }

        static void Destroy(Activity activity)
        {
            stack.Remove(activity);
            activity.IsFinishing = true;
            activity.Destroy();
        }

        internal static void Recreate(Activity activity) => Post(() =>
        {
            var index = stack.IndexOf(activity);
            if (index < 0) return;
            var state = activity.state;
            activity.Destroy();
            var fresh = (Activity)Activator.CreateInstance(activity.GetType(), true);
            fresh.Intent = activity.Intent;
            fresh.caller = activity.caller;
            fresh.requestCode = activity.requestCode;
            stack[index] = fresh;
            fresh.MoveTo(state);
        });

        // The device's Back key: a dialog or popup menu takes it first, then the top activity.
        public static void Back() => Post(() =>
        {
            var window = Windows.LastOrDefault(w => !(w is PopupWindow));
            if (window is Dialog dialog) { if (dialog.cancelable) dialog.Cancel(); }
            else if (window is PopupMenu menu) menu.Dismiss();
            else Current?.OnBackPressed();
        });

        // An intent from outside the app (e.g. a VIEW intent for a URI): an activity of the app handles it, or it is recorded.
        public static void Deliver(Intent intent) => StartActivity(Application, intent, -1);
    }

    // The UI thread's message queue (Android's main looper); the device runs it.
    public sealed class UiQueue : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly AutoResetEvent signal = new AutoResetEvent(false);
        Thread thread;
        int operations;

        public bool IsUiThread => Thread.CurrentThread == thread;
        // async void methods started and not yet finished.
        public int PendingOperations => operations;

        public void Install()
        {
            thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) queue.Enqueue((d, state));
            signal.Set();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { done.Set(); } }, state);
            done.Wait();
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            signal.Set();
        }

        public bool RunOne()
        {
            (SendOrPostCallback callback, object state) item;
            lock (queue)
            {
                if (queue.Count == 0) return false;
                item = queue.Dequeue();
            }
            item.callback(item.state);
            return true;
        }

        // Runs queued work until nothing is queued, no async void method is in flight and a quiet spell has passed.
        public bool RunUntilIdle(int quietMilliseconds = 200, int timeoutMilliseconds = 30000)
        {
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (total.ElapsedMilliseconds < timeoutMilliseconds)
            {
                if (RunOne()) { quiet.Restart(); continue; }
                if (operations > 0) quiet.Restart();
                else if (quiet.ElapsedMilliseconds >= quietMilliseconds) return true;
                signal.WaitOne(20);
            }
            return false;
        }
    }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Activity : ContextWrapper
    {
        internal const int Created = 1, Started = 2, Resumed = 3;
        internal int state;
        internal Activity caller;
        internal int requestCode = -1;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;
        internal readonly List<(int requestCode, Result resultCode, Intent data)> pendingResults = new List<(int, Result, Intent)>();
        bool started;

        public Activity() : base(null) { }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public Window Window { get; } = new Window();
        public Application Application => ActivityHost.Application;
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnRestart() { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        /// <summary>
        /// In this stub, Back always finishes the activity. Since Android 12, Back on a root
        /// launcher activity moves the task to the back instead of finishing it.
        /// </summary>
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual bool OnContextItemSelected(IMenuItem item) => false;

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public virtual void SetContentView(View view) => Window.DecorView = view;
        public T FindViewById<T>(int id) where T : View => Window.DecorView?.FindViewById<T>(id);
        public View FindViewById(int id) => FindViewById<View>(id);

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityHost.StartActivity(this, intent, requestCode);
        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }
        public virtual void Finish() => ActivityHost.Finish(this);
        public void Recreate() => ActivityHost.Recreate(this);
        public void RunOnUiThread(Action action) => ActivityHost.RunOnUiThread(action);

        // Moves the activity (then its fragments) up or down its lifecycle.
        internal void MoveTo(int target)
        {
            while (state < target && state >= 0)
            {
                state++;
                // In this stub, every OnCreate gets a null bundle, including after Recreate.
                // Android hands a recreated activity the Bundle that its onSaveInstanceState
                // filled.
                if (state == Created) OnCreate(null);
                else if (state == Started) { if (started) OnRestart(); started = true; OnStart(); }
                else
                {
                    foreach (var r in pendingResults.ToList()) { pendingResults.Remove(r); OnActivityResult(r.requestCode, r.resultCode, r.data); }
                    OnResume();
                }
                MoveFragments(state);
            }
            while (state > target && state > 0)
            {
                MoveFragments(state - 1);
                if (state == Resumed) OnPause(); else if (state == Started) OnStop();
                state--;
            }
        }

        internal void Destroy()
        {
            MoveTo(Created);
            if (state != Created) { state = -1; return; }
            MoveFragments(0);
            OnDestroy();
            state = -1;
            foreach (var w in ActivityHost.Windows.OfType<Dialog>().Where(d => d.Context == this).ToList()) w.Dismiss();
        }

        internal virtual void MoveFragments(int state) { }
    }

    public class Application : ContextWrapper
    {
        static readonly Application fallback = new Application();

        public Application() : base(null) { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(null) { }

        public static Context Context => ActivityHost.Application ?? fallback;
        public override Context ApplicationContext => this;

        public virtual void OnCreate() { }
    }

    public class Service : ContextWrapper
    {
        public Service() : base(ActivityHost.Application) { }

        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public string Icon { get; set; }
        public Type ParentActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal bool cancelable = true;
        bool created;

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public Window Window { get; } = new Window();
        public bool IsShowing => ActivityHost.Windows.Contains(this);

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        public void SetCancelable(bool flag) => cancelable = flag;
        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));
        public void SetContentView(View view) => Window.DecorView = view;
        public T FindViewById<T>(int id) where T : View => Window.DecorView?.FindViewById<T>(id);

        public virtual void Show()
        {
            if (!created) { created = true; OnCreate(null); }
            if (IsShowing) return;
            ActivityHost.Windows.Add(this);
            OnStart();
        }

        public virtual void Dismiss()
        {
            if (!ActivityHost.Windows.Remove(this)) return;
            OnStop();
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    // Title, message, custom view and buttons as a view tree the device can print and tap.
    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1, ButtonNegative = -2, ButtonNeutral = -3;
        internal string title, message;
        internal View view;
        internal readonly Dictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        readonly Dictionary<int, Button> buttonViews = new Dictionary<int, Button>();

        protected AlertDialog(Context context) : base(context) { }

        public void SetTitle(string title) => this.title = title;
        public void SetMessage(string message) => this.message = message;
        public void SetView(View view) => this.view = view;
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[whichButton] = (text, handler);

        public Button GetButton(int whichButton) => buttonViews.TryGetValue(whichButton, out var b) ? b : null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            var root = new LinearLayout(Context);
            if (title != null) root.AddView(new TextView(Context) { Text = title });
            if (message != null) root.AddView(new TextView(Context) { Text = message });
            if (view != null) root.AddView(view);
            foreach (var which in new[] { ButtonNegative, ButtonNeutral, ButtonPositive }.Where(buttons.ContainsKey))
            {
                var (text, handler) = buttons[which];
                var button = new Button(Context) { Text = text };
                button.Click += (s, e) => { handler?.Invoke(this, new DialogClickEventArgs(which)); Dismiss(); };
                buttonViews[which] = button;
                root.AddView(button);
            }
            SetContentView(root);
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly Func<Context, AlertDialog> create;
            string title, message;
            int viewId;
            View view;
            bool cancelable = true;
            readonly Dictionary<int, (string, EventHandler<DialogClickEventArgs>)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context) : this(context, c => new AlertDialog(c)) { }
            internal Builder(Context context, Func<Context, AlertDialog> create) { this.context = context; this.create = create; }

            string Text(int id) => context.Resources.GetString(id);

            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
            public Builder SetView(int layoutResId) { viewId = layoutResId; return this; }
            public Builder SetView(View view) { this.view = view; return this; }
            public Builder SetTitle(int titleId) { title = Text(titleId); return this; }
            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(int messageId) { message = Text(messageId); return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { buttons[ButtonPositive] = (Text(textId), handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { buttons[ButtonNegative] = (Text(textId), handler); return this; }
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { buttons[ButtonNeutral] = (Text(textId), handler); return this; }

            public AlertDialog Create()
            {
                var dialog = create(context);
                dialog.title = title;
                dialog.message = message;
                dialog.view = view ?? (viewId != 0 ? LayoutInflater.From(context).Inflate(viewId, null) : null);
                dialog.cancelable = cancelable;
                foreach (var b in buttons) dialog.buttons[b.Key] = b.Value;
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
            SetView(DatePicker);
            // The button labels here are fixed English text. Android's DatePickerDialog takes them
            // from its localized system strings.
            SetButton(ButtonPositive, "OK", (s, e) => listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
            SetButton(ButtonNegative, "Cancel", null);
        }

        public DatePicker DatePicker { get; }
        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly TimePicker picker;

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            picker = new TimePicker(context) { Hour = hourOfDay, Minute = minute, Is24HourView = is24HourView };
            SetView(picker);
            // As in DatePickerDialog, the labels here are fixed English text, unlike Android's
            // localized ones.
            SetButton(ButtonPositive, "OK", (s, e) => listener?.OnTimeSet(picker, picker.Hour, picker.Minute));
            SetButton(ButtonNegative, "Cancel", null);
        }

        public void UpdateTime(int hourOfDay, int minuteOfHour) { picker.Hour = hourOfDay; picker.Minute = minuteOfHour; }

        public interface IOnTimeSetListener
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x8000000, Immutable = 0x4000000 }

    public class PendingIntent : Java.Lang.Object
    {
        // As on Android, an equal intent (target, action, data, type) under the same request code gets the live token back.
        static readonly List<(int requestCode, PendingIntent token)> live = new List<(int, PendingIntent)>();
        readonly Context context;
        readonly bool oneShot;
        PendingIntent(Context context, Intent intent, bool oneShot) { this.context = context; Intent = intent; this.oneShot = oneShot; }

        public Intent Intent { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // Only OneShot is read from the flags. An equal live token is returned still holding
            // its first intent. On Android, UpdateCurrent swaps in the new intent's extras,
            // CancelCurrent replaces the token, and NoCreate gives null when no token exists,
            // where this stub creates one.
            var same = live.FirstOrDefault(l => l.requestCode == requestCode && l.token.Intent.TargetType == intent.TargetType && l.token.Intent.Action == intent.Action
                && l.token.Intent.Data?.ToString() == intent.Data?.ToString() && l.token.Intent.Type == intent.Type).token;
            if (same != null) return same;
            var token = new PendingIntent(context, intent, flags.HasFlag(PendingIntentFlags.OneShot));
            live.Add((requestCode, token));
            return token;
        }

        // What tapping the notification does; a one-shot token is cancelled once sent, and a cancelled one opens nothing.
        public void Send()
        {
            // Sending a cancelled or spent token returns silently here. Android's send throws
            // PendingIntent.CanceledException instead.
            if (!live.Exists(l => l.token == this)) return;
            if (oneShot) live.RemoveAll(l => l.token == this);
            ActivityHost.StartActivity(context, Intent, -1);
        }
    }

    // Recorded for the device to print; ContentIntent.Send() is a tap on it.
    public class Notification : Java.Lang.Object
    {
        public int Id { get; internal set; }
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public string Group { get; internal set; }
        public bool GroupSummary { get; internal set; }
        public int SmallIcon { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }

        public override string ToString() => $"[{ChannelId}] {Title}: {Text}";

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();

            public Builder(Context context, string channelId) { n.ChannelId = channelId; }

            public Builder SetSmallIcon(int icon) { Content.Res.Resources.FileOf(icon); n.SmallIcon = icon; return this; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            /// <summary>
            /// Auto-cancel and show-when are ignored here. A notification whose ContentIntent is
            /// sent stays in ActivityHost.Notifications, whereas Android removes an auto-cancel
            /// notification when it is tapped.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetGroupSummary(bool isGroupSummary) { n.GroupSummary = isGroupSummary; return this; }
            public Builder SetGroup(string groupKey) { n.Group = groupKey; return this; }
            public Builder SetShowWhen(bool show) => this;
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Builder Extend(IExtender extender) => extender.Extend(this);
            public Notification Build() => n;
        }

        public interface IExtender
        {
            Builder Extend(Builder builder);
        }

        public class WearableExtender : Java.Lang.Object, IExtender
        {
            public WearableExtender SetBackground(Graphics.Bitmap background) => this;
            /// <summary>
            /// Extend and SetBackground change nothing in this stub. Android's WearableExtender
            /// writes its wearable options into the builder's extras.
            /// </summary>
            public Builder Extend(Builder builder) => builder;
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        public static NotificationManager FromContext(Context context) => Instance;

        public IList<NotificationChannel> NotificationChannels { get; } = new List<NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // A channel whose id is already registered is left as it was here. Android updates
            // that channel's name and description and may lower its importance.
            if (!NotificationChannels.Any(c => c.Id == channel.Id)) NotificationChannels.Add(channel);
        }

        public void Notify(int id, Notification notification)
        {
            notification.Id = id;
            // Each call appends, so a repeated id adds a second entry rather than replacing the
            // first as Android does. The channel id is also not checked here, whereas Android, for
            // apps targeting API 26 or later, drops a notification posted to a channel that was
            // never created.
            ActivityHost.RunOnUiThread(() => ActivityHost.Notifications.Add(notification));
        }
    }
}
