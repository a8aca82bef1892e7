/*
 * Lists private, friends and public visibility, each with two strings, one for what is shown and
 * one for what is hidden. The tapped choice goes to setAction, then the dialog closes.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using VellaTec.AndroidApp.Adapters;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Dialogs
{
    /// <summary>
    /// Each row says who sees the way and who does not; the current one is checked.
    /// </summary>
    public class VisibilityDialog : Dialog
    {
        public VisibilityDialog(Context context, WayVisibility wayVisibility, Action<WayVisibility> setAction) : base(context)
        {
            SetContentView(Resource.Layout.dialog_list);
            FindViewById<TextView>(Resource.Id.dialogTitle).SetText(Resource.String.hint_way_visibility);

            // Each tuple holds the visibility, its shown string, its hidden string and whether it
            // is current; WayVisibilityAdapter renders them. The list order is the row order, so
            // e.Position indexes items.
            var items = new List<(WayVisibility, int, int, bool)>
            {
                (WayVisibility.Private, Resource.String.way_visibility_private_visible, Resource.String.way_visibility_private_hidden, wayVisibility == WayVisibility.Private),
                (WayVisibility.Friends, Resource.String.way_visibility_friends_visible, Resource.String.way_visibility_friends_hidden, wayVisibility == WayVisibility.Friends),
                (WayVisibility.Public, Resource.String.way_visibility_public_visible, Resource.String.way_visibility_public_hidden, wayVisibility == WayVisibility.Public)
            };
            var list = FindViewById<ListView>(Resource.Id.dialogList);
            list.Adapter = new WayVisibilityAdapter(context, items);
            list.ItemClick += (s, e) =>
            {
                // Tapping the row that is already current still calls setAction, with the
                // unchanged value.
                setAction(items[e.Position].Item1);
                Dismiss();
            };
        }
    }
}
