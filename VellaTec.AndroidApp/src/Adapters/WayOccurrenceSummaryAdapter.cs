/*
 * Builds one weather row per way occurrence, choosing the historical or live layout from
 * weatherViewType and handing all filling to WeatherConditionView. For non-premium users some rows
 * are hidden, and the flag is also written onto the summary item itself.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using VellaTec.AndroidApp.Views;
using VellaTec.Client.Application.Model;
using System.Collections.Generic;
using System.Globalization;

namespace VellaTec.AndroidApp.Adapters
{
	public class WayOccurrenceSummaryAdapter : ArrayAdapter<WayOccurrenceSummary>
	{
		private readonly CultureInfo cultureInfo;
		private readonly WeatherViewType weatherViewType;
		private readonly Units units;
		private readonly bool isPremium;

		public WayOccurrenceSummaryAdapter(Context context, WeatherViewType weatherViewType, IList<WayOccurrenceSummary> objects, Units units, CultureInfo cultureInfo, bool isPremium) 
			: base(context, 0, objects) 
		{ 
			this.weatherViewType = weatherViewType;
			this.cultureInfo = cultureInfo;
			this.units = units;
			this.isPremium = isPremium;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var wayOccurrenceSummary = GetItem(position);

			// The layout choice is fixed for the adapter's lifetime, so a recycled row always
			// matches the current view type.
			convertView = convertView ?? LayoutInflater.From(Context).Inflate(weatherViewType == WeatherViewType.Historical ? Resource.Layout.item_way_historical : Resource.Layout.item_way_live, parent, false);

			var isHidden = false;
			if(!isPremium)
			{
				// Without premium only positions 1 and 2 stay visible; position 0 and positions 3
				// and up are hidden. IsHidden is set on the item here but never cleared.
				if (position == 0 || position > 2)
				{
					isHidden = true;
					wayOccurrenceSummary.IsHidden = true;
				}
			}

			// SharedBy is passed only for items the user does not own; owned items pass null.
			WeatherConditionView.BuildWeatherConditionView(convertView, Context, wayOccurrenceSummary.WayName, wayOccurrenceSummary.WayMode, wayOccurrenceSummary.OccurrenceDate, wayOccurrenceSummary.Weather, units, cultureInfo, false, isHidden, wayOccurrenceSummary.IsOwner ? null : wayOccurrenceSummary.SharedBy);

			return convertView;
		}		
	}
}
