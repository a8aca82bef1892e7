/*
 * Lists friends to choose as members. A row gets a check icon when the friend's RelationshipID is
 * in memberRelationshipIds and a plus icon otherwise. Both lists are kept by reference, so later
 * changes to them show on the next GetView.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using VellaTec.Client.Application.Model;
using System.Collections.Generic;

namespace VellaTec.AndroidApp.Adapters
{
	public class WayMemberAdapter : ArrayAdapter<Friend>
	{
		private readonly IList<Friend> friends;
		private readonly IList<int> memberRelationshipIds;

		public WayMemberAdapter(Context context, IList<Friend> objects, IList<int> memberRelationshipIds) : base(context, 0, objects) 
		{ 
			friends = objects;
			this.memberRelationshipIds = memberRelationshipIds;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// Reads from the constructor's list rather than GetItem, so that list must line up
			// with the adapter's positions.
			var friend = friends[position];

			convertView = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.item_way_member, parent, false);

			convertView.FindViewById<TextView>(Resource.Id.friendUsernameTextView).SetText(friend.Username, TextView.BufferType.Normal);

			var addImageView = convertView.FindViewById<ImageView>(Resource.Id.addImageView);
			// The icon is set in both branches, so a reused row never keeps the previous friend's
			// icon.
			if (memberRelationshipIds.Contains(friend.RelationshipID))
				addImageView.SetImageResource(Resource.Mipmap.checkIcon);
			else
				addImageView.SetImageResource(Resource.Mipmap.plus_white);

			return convertView;
		}
	}

}
