/*
 * Manages the friend list. Each load fetches the friends and binds them to a FriendAdapter. Each
 * accept, add or revoke runs a client command behind the busy indicator and reports failure by
 * error code. When the screen is opened from a friend-request link, the token is accepted first
 * and the list is loaded afterwards in the same busy period. Tapping a row asks for confirmation
 * before revoking, and a successful revoke reloads the list. The add button creates a request and
 * hands a text with the request link and the app link to the system share sheet.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Google.Android.Material.FloatingActionButton;
using Microsoft.AppCenter.Analytics;
using VellaTec.AndroidApp.Adapters;
using VellaTec.Client;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// Lists the friends, invites new ones and removes them. A friend-request link opened on the
    /// device (UrlBuilder.BuildFriendRequestUrl) lands here and is accepted.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Exported = true)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "app.example", DataPathPrefix = "/friendrequest/")]
    public class MyFriendsActivity : ActivityBase
    {
        // Kept so a tap can read its adapter back.
        private ListView friendList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Load MyFriendsActivity");
            SetContentView(Resource.Layout.activity_my_friends);

            friendList = FindViewById<ListView>(Resource.Id.listViewFriend);
            friendList.ItemClick += FriendList_ItemClick;
            FindViewById<FloatingActionButton>(Resource.Id.addFriend).Click += AddFriendButton_Click;

            // The request token is the link's last path segment.
            LoadFriends(Intent.Data?.LastPathSegment);
        }

        // A null token means a plain reload; the revoke path calls it with no argument.
        private async void LoadFriends(string requestToken = null)
        {
            ListFriendsResponse response;
            ShowBusyIndicator();
            try
            {
                if (requestToken != null)
                {
                    var acceptResponse = await VellaTecApplication.Current.ExecuteCommandAsync(new AcceptFriendRequestCommand(requestToken));
                    // A failed accept is reported, but the list still loads below.
                    if (acceptResponse.Success)
                    {
                        Toast.MakeText(this, Resource.String.friend_request_accepted, ToastLength.Long).Show();
                    }
                    else
                    {
                        VellaTecApplication.Current.NotifyError(acceptResponse.ErrorCode);
                    }
                }
                // Runs after any accept, so the list includes its result.
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new ListFriendsCommand());
            }
            finally
            {
                HideBusyIndicator();
            }

            // On failure the previous adapter, and with it the old list, stays shown.
            if (response.Success)
            {
                friendList.Adapter = new FriendAdapter(this, response.Friends);
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }

        private void FriendList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position indexes the adapter built from response.Friends, so rows and friends
            // share the same order.
            var friend = ((FriendAdapter)friendList.Adapter).GetItem(e.Position);
            new AlertDialog.Builder(this)
                .SetTitle(Resource.String.titleRevokeFriend)
                .SetMessage(Resource.String.messageRevokeFriend)
                .SetPositiveButton(Resource.String.yes, (s, args) => { RevokeFriend(friend.RelationshipID); })
                .SetNegativeButton(Resource.String.no, (EventHandler<DialogClickEventArgs>)null)
                .Show();
        }

        private async void RevokeFriend(int relationshipId)
        {
            RevokeFriendResponse response;
            ShowBusyIndicator();
            try
            {
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new RevokeFriendCommand(relationshipId));
            }
            finally
            {
                HideBusyIndicator();
            }

            if (response.Success)
            {
                // Reloads with no token, so nothing is accepted again.
                LoadFriends();
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }

        /// <summary>
        /// Shares a friend-request link, as WaySocialFragment does.
        /// </summary>
        private async void AddFriendButton_Click(object sender, EventArgs e)
        {
            CreateFriendRequestResponse response;
            ShowBusyIndicator();
            try
            {
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new CreateFriendRequestCommand());
            }
            finally
            {
                HideBusyIndicator();
            }

            if (response.Success)
            {
                // The request URL and the app URL fill the string's first and second placeholders.
                string share = string.Format(Resources.GetString(Resource.String.friendRequestStart), UrlBuilder.BuildFriendRequestUrl(response.RequestToken), UrlBuilder.BuildGetAppUrl());
                Intent msg = new Intent(Intent.ActionSend);
                msg.PutExtra(Intent.ExtraText, share);
                // Plain text lets any app that takes shared text receive the message.
                msg.SetType("text/plain");
                StartActivity(msg);
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }
    }
}
