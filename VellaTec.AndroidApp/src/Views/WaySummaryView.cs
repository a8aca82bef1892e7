/*
 * Fills a way summary popup: inflates the way_summary_content layout into the given view, then
 * sets the mode icon, name, description, date, duration, owner line and social handles from the
 * way and its owner's account.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Extensions;

namespace VellaTec.AndroidApp.Views
{
    public static class WaySummaryView
    {
        /// <summary>
        /// Adds the way's summary and its owner to the popup view, which must be a ViewGroup.
        /// </summary>
        public static void BuildWaySummaryView(View view, Context context, WayDetails way, GetAccountResponse account, CultureInfo culture)
        {
            // The cast throws when the view is not a ViewGroup; attaching the content to it lets
            // the FindViewById calls below reach it.
            LayoutInflater.From(context).Inflate(Resource.Layout.way_summary_content, (ViewGroup)view, true);

            view.FindViewById<ImageView>(Resource.Id.summaryWayMode).SetWayModeMenuImage(way.Mode);
            view.FindViewById<TextView>(Resource.Id.summaryWayName).Text = way.Name;
            view.FindViewById<TextView>(Resource.Id.summaryWayDescription).Text = way.Description;
            // The date and the days both come from the cron expression, and IsRecurrent and the
            // culture shape how they are shown.
            view.FindViewById<TextView>(Resource.Id.summaryWayDate).Text = way.CronExpression.CronExpressionToDate(way.IsRecurrent)
                .DisplayWayDate(context, way.IsRecurrent, way.CronExpression.CronExpressionToDays(), culture);
            // Duration is in seconds: 5400 becomes a 1.5-hour TimeSpan before formatting.
            view.FindViewById<TextView>(Resource.Id.summaryWayDuration).Text = TimeSpan.FromSeconds(way.Duration).DisplayWayDuration(context);
            view.FindViewById<TextView>(Resource.Id.summaryOwner).Text = string.Format(context.Resources.GetString(Resource.String.way_summary_owner), account.Username);
            // Only the social accounts the owner filled in.
            view.FindViewById<TextView>(Resource.Id.summarySocial).Text = string.Join("  ",
                new[] { account.Twitter, account.Facebook, account.Instagram }.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
