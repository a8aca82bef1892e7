/*
 * Two list adapters that inflate a row layout only when no recycled view is given.
 * WaySummaryAdapter shows each item's name and reports taps on the row's menu button to a callback
 * supplied by the caller. WayVisibilityAdapter shows each tuple's visible and hidden text
 * resources and a check or uncheck icon. It also shows a divider under every row except the last.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using VellaTec.Client.Application.Model;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace VellaTec.AndroidApp.Adapters
{
    public class WaySummaryAdapter : ArrayAdapter<WaySummary>
    {
        private readonly CultureInfo cultureInfo;
        /// <summary>
        /// Called with the position of the tapped row and the menu view, so the caller can anchor a
        /// menu on it.
        /// </summary>
        private Action<int, View> onClick;

        public WaySummaryAdapter(Context context, IList<WaySummary> objects, Action<int, View> onClick,
            CultureInfo cultureInfo) : base(context, 0, objects)
        {
            this.onClick = onClick;
            this.cultureInfo = cultureInfo;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            WaySummary item = GetItem(position);

            // Inflating with attachToRoot set to false leaves it to the list to add the row to the
            // parent.
            View view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.ListItemWaySummary, parent, false);

            view.FindViewById<TextView>(Resource.Id.txtWayName).SetText(item.Name, TextView.BufferType.Normal);

            var wayMenu = view.FindViewById<View>(Resource.Id.btnWayMenu);
            // The handler is attached once per row view and reads the position the row shows now
            // from the tag, so a recycled row fires onClick once, for its current position.
            wayMenu.Tag = position;
            if (convertView == null)
                wayMenu.Click += (s, a) => onClick((int)wayMenu.Tag, wayMenu);

            return view;
        }
    }
    public class WayVisibilityAdapter : ArrayAdapter<(WayVisibility visibility, int visibleText, int hiddenText, bool isVisible)>
    {
        /// <summary>
        /// Taken once from the list passed to the constructor, so the last row is judged by the
        /// count at that moment; with 3 items, position 2 is the last row.
        /// </summary>
        private int itemsCount;
        public WayVisibilityAdapter(Context context, IList<(WayVisibility visibility, int visibleText, int hiddenText, bool isVisible)> objects)
            : base(context, 0, objects)
        {
            itemsCount = objects.Count;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = GetItem(position);

            View view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.ListItemWayVisibility, parent, false);

            view.FindViewById<TextView>(Resource.Id.txtVisible).SetText(item.visibleText, TextView.BufferType.Normal);
            view.FindViewById<TextView>(Resource.Id.txtNotVisible).SetText(item.hiddenText, TextView.BufferType.Normal);

            var chkVisibility = view.FindViewById<ImageView>(Resource.Id.chkVisibility);
            // Both branches set the icon, because a recycled row would otherwise keep the previous
            // item's icon.
            if (item.isVisible)
            {
                chkVisibility.SetImageResource(Resource.Drawable.ic_check);
            }
            else
            {
                chkVisibility.SetImageResource(Resource.Drawable.ic_uncheck);
            }

            var divider = view.FindViewById<View>(Resource.Id.listDivider);
            // Only the last row hides its divider; every other row shows it, so a recycled last
            // row gets it back.
            if(position == itemsCount - 1)
            {
                divider.Visibility = ViewStates.Gone;
            }
            else
            {
                divider.Visibility = ViewStates.Visible;
            }

            return view;
        }
    }
}
