using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using VellaTec.AndroidApp.Activities;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Fragments
{
    public abstract class FragmentBase : Fragment
    {
        /// <summary>
        /// Null when the host activity does not implement IMeltevelActivity, so callers use the
        /// null-conditional operator.
        /// </summary>
        protected VellaTec.AndroidApp.Activities.IMeltevelActivity MeltevelActivityBase => Activity as IMeltevelActivity;
        protected Toolbar toolbar;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
