/*
 * Lets the user choose which friends share a ride. It loads the friend list and then the ride's
 * member relationship ids, and binds both to a WayMemberAdapter. Tapping a friend toggles that
 * friend's relationship id in memberRelationshipIds and rebuilds the adapter. The save button
 * sends the list with ShareWayCommand and reloads on success. The add-friend button creates a
 * friend request and offers its link through the system share sheet.
 */
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Views;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.FloatingActionButton;
using System;
using System.Collections.Generic;
using System.Linq;
using VellaTec.AndroidApp.Adapters;
using MediatR;
using Microsoft.AppCenter.Analytics;

namespace VellaTec.AndroidApp.Fragments
{
    public class WaySocialFragment : FragmentBase
    {
        public int WayID { get; set; }

        private SwipeRefreshLayout swipeRefreshLayout;
        private ListView myFriends;
        private FloatingActionButton saveButton;
        private RelativeLayout helpLayout;
        /// <summary>
        /// Both lists are replaced on each successful load. memberRelationshipIds is then the list
        /// returned with the ride, and taps edit it in place.
        /// </summary>
        private List<Friend> friends = new List<Friend>();
        
        private List<int> memberRelationshipIds = new List<int>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.way_social, container, false);
            saveButton = view.FindViewById<FloatingActionButton>(Resource.Id.fab_save);
            saveButton.Alpha = 0.75f;
            saveButton.Click += SaveButton_Click;
            swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
            myFriends = view.FindViewById<ListView>(Resource.Id.listViewFriend);
            myFriends.ItemClick += MyFriends_ItemClick;
            var addFriendButton = view.FindViewById<FloatingActionButton>(Resource.Id.addFriend);
            addFriendButton.Alpha = 0.75f;
            addFriendButton.Click += AddFriendButton_Click;
            helpLayout = view.FindViewById<RelativeLayout>(Resource.Id.helpLayout);
            LoadDatas();
            return view;
        }
              

        /// <summary>
        /// Pull-to-refresh and a successful save both rerun this method.
        /// </summary>
        private async void LoadDatas()
        {                        
            MeltevelActivityBase?.ShowBusyIndicator();            
            ListFriendsResponse friendsResponse;
            WayDetails way;
            try
            {
                friendsResponse = await VellaTecApplication.Current.ExecuteCommandAsync(new ListFriendsCommand());
                if (friendsResponse.Success)
                {
                    // The ride is fetched only when the friends call succeeded; otherwise a
                    // WayDetails marked failed is built, so one check below covers both outcomes.
                    way = await VellaTecApplication.Current.ExecuteCommandAsync(new GetWayCommand(WayID));
                }
                else
                {
                    way = new WayDetails() { Success = false, ErrorCode = ErrorCode.Other };
                }
            }
            finally
            {
                MeltevelActivityBase?.HideBusyIndicator();
            }

            if (friendsResponse.Success && way.Success)
            {
                friends = friendsResponse.Friends;
                memberRelationshipIds = way.MemberRelationshipIds;
                // With no friends the help layout shows and the adapter is not rebuilt, so the
                // list keeps what it last displayed.
                if (friends?.Count > 0)
                {
                    helpLayout.Visibility = ViewStates.Gone;
                    Refresh();
                }
                else
                {
                    helpLayout.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                helpLayout.Visibility = ViewStates.Gone;
                // The friends error is reported when that call failed; otherwise the ride's error
                // is reported.
                VellaTecApplication.Current.NotifyError(friendsResponse.Success ? way.ErrorCode : friendsResponse.ErrorCode);
            }
            // Ends the pull-to-refresh spinner on every path that returns normally.
            swipeRefreshLayout.Refreshing = false;
        }

        private void Refresh()
        {
            // Binding is skipped while the fragment has no activity, because the adapter is built
            // with the activity as its context.
            if (Activity == null)
            {
                return;
            }
            var myFriendsAdapter = new WayMemberAdapter(Activity, friends, memberRelationshipIds);
            myFriends.Adapter = myFriendsAdapter;
        }

        private void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            LoadDatas();
        }



        private async void AddFriendButton_Click(object sender, EventArgs e)
        {
            CreateFriendRequestResponse response;
            MeltevelActivityBase?.ShowBusyIndicator();
            try
            {
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new CreateFriendRequestCommand());
            }
            finally
            {
                MeltevelActivityBase?.HideBusyIndicator();
            }
            if (response.Success)
            {
                // The friendRequestStart resource is formatted with the request link as {0} and
                // the app download link as {1}.
                string share = string.Format(Resources.GetString(Resource.String.friendRequestStart), UrlBuilder.BuildFriendRequestUrl(response.RequestToken), UrlBuilder.BuildGetAppUrl());
                Intent msg = new Intent(Intent.ActionSend);
                msg.PutExtra(Intent.ExtraText, share);
                msg.SetType("text/plain");
                StartActivity(msg);
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);                
            }
        }



        private void MyFriends_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Any toggle shows the save button, and nothing in this fragment hides it again.
            saveButton.Visibility = ViewStates.Visible;
            var friend = ((WayMemberAdapter)myFriends.Adapter).GetItem(e.Position);
            // Tapping toggles membership: with ids [3, 7], tapping relationship 7 leaves [3], and
            // tapping 9 gives [3, 9].
            if (memberRelationshipIds.Contains(friend.RelationshipID))
            {
                memberRelationshipIds.Remove(friend.RelationshipID);
            }
            else
            {
                memberRelationshipIds.Add(friend.RelationshipID);
            }
            // The adapter is rebuilt from scratch so each row reflects the updated member list.
            Refresh();
        }

        private async void SaveButton_Click(object sender, EventArgs e)
        {
            MeltevelActivityBase.ShowBusyIndicator();
            try
            {
                var response = await VellaTecApplication.Current.ExecuteCommandAsync(new ShareWayCommand(WayID, memberRelationshipIds));
                if (response.Success)
                {
                    // LoadDatas is not awaited, so the toast shows while the reload from the
                    // server is still running.
                    LoadDatas();
                    Toast.MakeText(Activity, Resource.String.modificationSucceed, ToastLength.Long).Show();
                }
                else
                {
                    VellaTecApplication.Current.NotifyError(response.ErrorCode);
                }
            }
            finally
            {
                MeltevelActivityBase.HideBusyIndicator();
            }
        }
        
    

    }
}
