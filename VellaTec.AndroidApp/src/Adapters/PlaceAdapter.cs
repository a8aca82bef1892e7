/*
 * Turns typed text into geocoded address suggestions. PlaceFilter runs the Android Geocoder on the
 * filter's worker thread and hands the matches back as a Java object array. On the UI thread it
 * then replaces the adapter's contents through SetAddresses and notifies the list. Each row shows
 * an address's first line, or its feature name when that line is empty.
 */
using Android.Content;
using Android.Locations;
using Android.Views;
using Android.Widget;
using VellaTec.Client;
using System.Collections.Generic;
using System.Linq;

namespace VellaTec.AndroidApp.Adapters
{
	public class PlaceAdapter : ArrayAdapter<Address>
	{
		/// <summary>
		/// Created once in the constructor and returned by Filter, so every query reuses the same
		/// Geocoder.
		/// </summary>
		private readonly PlaceFilter placeFilter;

		public PlaceAdapter(Context context) : base(context, 0, new List<Address>()) 
		{
			placeFilter = new PlaceFilter(this);
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var place = GetItem(position);

			convertView = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.item_place, parent, false);

			var textView = convertView.FindViewById<TextView>(Resource.Id.addressTextView);
			textView.Text = place.GetAddressLine(0);

			if (string.IsNullOrEmpty(textView.Text))
			{
				// Lat/lon returned feature names instead of addresses
				textView.Text = place.FeatureName;
			}

			return convertView;
		}

		public override Filter Filter => placeFilter;

		public void SetAddresses(IList<Address> addresses)
		{
			// Clearing first makes this a replacement, so earlier suggestions never linger
			// alongside new ones.
			Clear();
			foreach (var address in addresses)
			{
				Add(address);
			}
		}
	}

	public class PlaceFilter : Filter
	{
		private readonly PlaceAdapter placeAdapter;
		private readonly Geocoder geoCoder;

		public PlaceFilter(PlaceAdapter placeAdapter)
		{
			this.placeAdapter = placeAdapter;

			geoCoder = new Geocoder(placeAdapter.Context);
		}

		protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
		{
			// A null constraint yields null results, which PublishResults ignores, so the current
			// suggestions stay.
			if (constraint == null) return null;

			var results = new FilterResults();
			var query = constraint.ToString();

			// Queries of three characters or fewer are not geocoded: "Oslo" (4) is sent, "Osl" is
			// not.
			if (query.Length > 3 && VellaTecApplication.Current.HasNetworkAccess())
			{
				var addresses = new List<Address>();

				try
				{
					// Asks for at most 10 matches and keeps only those with both coordinates; any
					// exception leaves the list empty, so the empty result below is returned.
					addresses = geoCoder.GetFromLocationName(query, 10).Where(address => address.HasLatitude && address.HasLongitude).ToList();
				}
				catch { }

				if (addresses.Count > 0)
				{
					// FilterResults.Values holds a Java object, so the addresses are copied into a
					// Java array that PublishResults casts back.
					Java.Lang.Object[] objects = new Java.Lang.Object[addresses.Count];

					for (int i = 0; i < addresses.Count; i++)
					{
						objects[i] = addresses[i];
					}

					results.Values = objects;
					results.Count = addresses.Count;

					return results;
				}
			}

			results.Values = new Java.Lang.Object[] { };
			results.Count = 0;

			return results;
		}

		protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
		{
			if (results == null) return;

			var addresses = new List<Address>();

			var objects = (Java.Lang.Object[])results.Values;
			for (int i = 0; i < objects.Length; i++)
				addresses.Add(objects[i] as Address);

			// An empty result leaves the previous suggestions shown rather than clearing them.
			if (addresses.Count > 0)
			{
				placeAdapter.SetAddresses(addresses);
				placeAdapter.NotifyDataSetChanged();
			}
		}
	}
}
