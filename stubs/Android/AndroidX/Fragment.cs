// Stand-in for AndroidX.Fragment.App: fragment lifecycle, fragment manager, transactions and dialog fragments.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        FragmentManager fragments;

        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this, null);

        internal override void MoveFragments(int state) => fragments?.MoveTo(state);
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity activity;
        internal readonly Fragment parent;
        readonly List<Fragment> fragments = new List<Fragment>();
        int state;

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            this.activity = activity;
            this.parent = parent;
        }

        public IList<Fragment> Fragments => fragments.ToList();
        public Fragment FindFragmentById(int id) => fragments.LastOrDefault(f => f.Id == id);
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        internal void MoveTo(int target)
        {
            state = target;
            foreach (var f in fragments.ToList()) f.MoveTo(target, Container(f.Id));
        }

        ViewGroup Container(int id) => id == 0 ? null : (parent != null ? parent.View : activity.Window.DecorView)?.FindViewById<View>(id) as ViewGroup;

        internal void Add(Fragment fragment, int containerId, string tag)
        {
            fragment.manager = this;
            fragment.Id = containerId;
            fragment.Tag = tag;
            fragments.Add(fragment);
            fragment.MoveTo(state, Container(containerId));
        }

        internal void Remove(Fragment fragment)
        {
            if (!fragments.Remove(fragment)) return;
            fragment.MoveTo(0, null);
            fragment.manager = null;
        }

        internal void Replace(int containerId, Fragment fragment, string tag)
        {
            foreach (var f in fragments.Where(f => f.Id == containerId && !f.inLayout).ToList()) Remove(f);
            Add(fragment, containerId, tag);
        }

        // A <fragment> element: created at once, its view goes where the element stood.
        internal View Inflate(Type type, int id, string tag, LayoutInflater inflater, ViewGroup parentView)
        {
            var fragment = (Fragment)Activator.CreateInstance(type, true);
            fragment.inLayout = true;
            fragment.manager = this;
            fragment.Id = id;
            fragment.Tag = tag;
            fragments.Add(fragment);
            fragment.MoveTo(Math.Max(state, Fragment.Created), parentView);
            var view = fragment.View ?? new FrameLayout(inflater.Context);
            if (view.Id == 0) view.Id = id;
            return view;
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> actions = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        FragmentTransaction Then(Action action) { actions.Add(action); return this; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Then(() => manager.Add(fragment, containerViewId, tag));
        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Then(() => manager.Replace(containerViewId, fragment, tag));
        public FragmentTransaction Remove(Fragment fragment) => Then(() => manager.Remove(fragment));

        // Runs later on the UI queue, as on Android.
        public int Commit()
        {
            ActivityHost.Post(CommitNow);
            // Always 0 here; AndroidX returns the back stack entry's id when AddToBackStack was
            // called, and a negative number otherwise.
            return 0;
        }

        public void CommitNow()
        {
            // A second Commit or CommitNow reruns every action here; AndroidX throws
            // IllegalStateException when one transaction is committed twice.
            foreach (var a in actions) a();
        }
    }

    public class Fragment : Java.Lang.Object
    {
        internal const int Created = 1, Started = 2, Resumed = 3;
        internal FragmentManager manager;
        internal bool inLayout;
        internal int state;
        FragmentManager children;

        public FragmentActivity Activity => manager?.activity;
        public Context Context => Activity;
        /// <summary>
        /// When the fragment is detached, this throws InvalidOperationException; AndroidX throws
        /// IllegalStateException.
        /// </summary>
        public Resources Resources => (Activity ?? throw new InvalidOperationException($"Fragment {this} not attached to a context.")).Resources;
        public FragmentManager ChildFragmentManager => children ??= new FragmentManager(Activity, this);
        public View View { get; private set; }
        public int Id { get; internal set; }
        public string Tag { get; internal set; }
        public LayoutInflater LayoutInflater => new LayoutInflater(Activity, ChildFragmentManager);

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }

        /// <summary>
        /// When the fragment is detached, this fails with a NullReferenceException on the null
        /// Activity; AndroidX throws IllegalStateException saying the fragment is not attached to
        /// an activity.
        /// </summary>
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public string GetString(int resId) => Resources.GetString(resId);

        internal void MoveTo(int target, ViewGroup container)
        {
            while (state < target)
            {
                state++;
                if (state == Created) { OnAttach(Activity); OnCreate(null); CreateView(container); }
                else if (state == Started) OnStart();
                else OnResume();
                children?.MoveTo(state);
            }
            while (state > target)
            {
                children?.MoveTo(state - 1);
                if (state == Resumed) OnPause();
                else if (state == Started) OnStop();
                else { DestroyView(); OnDestroy(); OnDetach(); }
                state--;
            }
        }

        internal virtual void CreateView(ViewGroup container)
        {
            View = OnCreateView(LayoutInflater, container, null);
            if (View != null)
            {
                if (container != null && !inLayout) container.AddView(View);
                OnViewCreated(View, null);
            }
            OnActivityCreated(null);
        }

        internal virtual void DestroyView()
        {
            OnDestroyView();
            View?.Parent?.RemoveView(View);
            View = null;
        }
    }

    // Shows the dialog OnCreateDialog makes while the fragment is started; closing the dialog removes the fragment.
    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        /// <summary>
        /// This is read only once, when the dialog is made; unlike AndroidX, setting it later does
        /// not reach a dialog that already exists.
        /// </summary>
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        public virtual void Dismiss()
        {
            if (Dialog != null) Dialog.Dismiss();
            else manager?.BeginTransaction().Remove(this).Commit();
        }

        internal override void CreateView(ViewGroup container)
        {
            if (!ShowsDialog)
            {
                base.CreateView(container);
                return;
            }
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            base.CreateView(null);
            if (View != null) Dialog.SetContentView(View);
            Dialog.DismissEvent += (s, e) => manager?.Remove(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog?.Show();
        }

        internal override void DestroyView()
        {
            Dialog?.Dismiss();
            base.DestroyView();
        }
    }
}
