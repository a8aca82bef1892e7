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
		/// Handlers are attached only when a view is first created; a recycled convertView is bound
		/// again to the item at its new position, which its checkbox's tag keeps.
		/// </summary>
		public override View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			var item = Items[position];
			var isNew = convertView == null;

			if (isNew)
				convertView = CreateItemView(position, convertView, parent);

			var textView = convertView.FindViewById<TextView>(Resource.Id.textViewTitle);
			var checkbox = convertView.FindViewById<CheckBox>(Resource.Id.checkboxFilter);

			// isFromView stops binding the checkbox state from writing back to an item.
			isFromView = true;
			checkbox.Tag = position;
			textView.Text = item.Name;
			checkbox.Checked = item.Checked;
			isFromView = false;

			if (isNew)
			{
				checkbox.CheckedChange += (s, args) =>
				{
					if (!isFromView)
					{
						// The tag holds the position the row shows now.
						Items[(int)checkbox.Tag].Checked = args.IsChecked;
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
