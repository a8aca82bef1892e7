using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace VellaTec.AndroidApp.Adapters
{
	public class EntityFilterAdapter : ArrayAdapter<EntityFilterAdapter.EntityFilter>
	{
		public List<EntityFilter> Items { get; set; }

		public class EntityFilter
		{
			public int ID { get; set; }
			public string Name { get; set; }
			public bool Checked { get; set; }
		}

		private bool isFromView;
		private readonly int title;

		public EntityFilterAdapter(Context context, List<EntityFilter> objects, int title) : base(context, 0, objects)
		{
			Items = objects;
			this.title = title;
		}

		/// <summary>
		/// Views are bound only when first created. A recycled convertView keeps the text, checkbox
		/// state and handlers of the row it was built for.
		/// </summary>
		public override View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			var item = Items[position];

			if (convertView == null)
			{
				convertView = CreateItemView(position, convertView, parent);

				var textView = convertView.FindViewById<TextView>(Resource.Id.textViewTitle);
				var checkbox = convertView.FindViewById<CheckBox>(Resource.Id.checkboxFilter);

				// isFromView stops setting the initial checkbox state from writing back to the
				// item.
				isFromView = true;
				textView.Text = item.Name;
				checkbox.Checked = item.Checked;
				isFromView = false;

				checkbox.CheckedChange += (s, args) =>
				{
					if (!isFromView)
					{
						// The handler captures position, so it always updates the row the view was
						// created for.
						Items[position].Checked = args.IsChecked;
					}
				};

				textView.Click += (s, args) => checkbox.Checked = !checkbox.Checked;
			}

			return convertView;
		}

		/// <summary>
		/// The closed spinner shows only the fixed title, with its checkbox hidden.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			if (convertView == null)
			{
				convertView = CreateItemView(position, convertView, parent);

				var textView = convertView.FindViewById<TextView>(Resource.Id.textViewTitle);
				var checkbox = convertView.FindViewById<CheckBox>(Resource.Id.checkboxFilter);

				textView.SetText(title);
				checkbox.Visibility = ViewStates.Gone;
			}

			return convertView;
		}

		private View CreateItemView(int position, View convertView, ViewGroup parent)
		{
			var view = LayoutInflater.From(Context).Inflate(Resource.Layout.item_filter, parent, false);
			return view;
		}
	}
}
