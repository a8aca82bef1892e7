/*
 * Shows each Friend as one row from item_friend, filling only its username text; a row the list
 * hands back is reused instead of inflated again.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using VellaTec.Client.Application.Model;
using System.Collections.Generic;

namespace VellaTec.AndroidApp.Adapters
{
	public class FriendAdapter : ArrayAdapter<Friend>
	{
		public FriendAdapter(Context context, IList<Friend> objects) : base(context, 0, objects) { }

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var friend = GetItem(position);

			convertView = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.item_friend, parent, false);

			convertView.FindViewById<TextView>(Resource.Id.friendUsernameTextView).SetText(friend.Username, TextView.BufferType.Normal);

			return convertView;
		}
	}
}
