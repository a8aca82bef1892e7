/*
 * Runs the app's ride screens on the simulated phone, with one test for each numbered job.
 * `DeviceTestBase` resets the session and puts the phone online near Paris before each test. Tests
 * sign in fresh Google accounts and create setup data by sending commands straight to the library
 * through `Send` and `Ride`. They then drive the screens with text inputs through `Do` and check
 * the rendered screen text with `Has`. Friendships are made through `BeFriendOf`, which leaves the
 * friend signed in. Premium state is switched on with static billing and API flags, which are
 * turned off again in `finally`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.BillingClient.Api;
using Android.Gms.Auth.Api.SignIn;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using VellaTecApi;
using Xunit;

namespace VellaTec.Tests
{
    // The ride jobs: public and friends' rides, my rides, new rides, a ride's details and sharing, friends, Strava.
    public class RideJobTests : DeviceTestBase
    {
        /// <summary>
        /// The base constructor clears crashes and the session, then sets the phone online at the
        /// Paris location.
        /// </summary>
        public RideJobTests(PhoneFixture fixture) : base(fixture)
        {
        }

        // Inputs that every screen must take (no "no shown view" and the like).
        private string Do(params string[] lines)
        {
            foreach (var line in lines)
            {
                // `In` already fails when the phone is still busy or a crash was recorded; this
                // loop adds a check on the reply prefix.
                var screen = In(line);
                Assert.False(screen.StartsWith("? "), line + ":\n" + screen);
            }
            // The screen after the last input, read again from the phone.
            return phone.Screen;
        }

        // Times are shown with a narrow no-break space before AM/PM.
        private static void Has(string screen, params string[] texts)
        {
            foreach (var text in texts)
                Assert.True(screen.Replace('\u202f', ' ').Contains(text), "no " + text + " in:\n" + screen);
        }

        /// <summary>
        /// The device account that the last `account` input set, so it is read right after a
        /// sign-in to capture that user's address.
        /// </summary>
        private static string Email => GoogleSignInAccount.DeviceAccount.Email;

        private void SignInAs(string email)
        {
            // Signs out first, so `launch` shows the login screen again for the existing account.
            VellaTecApplication.Current.Resolve<IAccountTokenService>().RemoveAccountTokenAsync().Wait();
            Assert.Contains("== MainActivity", In("account " + email, "launch", "tap signInButton"));
        }

        private static T Send<T>(MediatR.IRequest<T> command) where T : IResponse, new()
        {
            // `.Result` blocks, because the tests and the screen inputs run synchronously.
            var response = VellaTecApplication.Current.ExecuteCommandAsync(command).Result;
            Assert.True(response.Success, response.ErrorCode.ToString());
            return response;
        }

        // A ride as the direction screen sends it (setup only), through the given points.
        private static void Ride(string name, WayVisibility visibility, WayMode mode, params double[] latLons)
        {
            // The flat array is read as latitude, longitude pairs: the first point is the start
            // and every later one becomes a step. An odd final value is ignored.
            var points = Enumerable.Range(0, latLons.Length / 2).Select(i => new GeoCoordinate(latLons[2 * i], latLons[2 * i + 1])).ToList();
            // The ride starts three days ahead at 9:00 and lasts 90 minutes, which is why the
            // screens show "1 h 30 min".
            Send(new CreateDirectionCommand(name, "Setup ride", false, points[0], points.Skip(1).Select(p => new DirectionStep { Location = p }).ToList(), null, 0,
                DateTime.Today.AddDays(3).AddHours(9), TimeSpan.FromMinutes(90), new List<int>(), mode, visibility, 0, 0));
        }

        private static void BeFriendOf(Action signInFriend)
        {
            // The user signed in now creates the request; after `signInFriend` the friend accepts
            // it, and the friend stays signed in.
            var token = Send(new CreateFriendRequestCommand()).RequestToken;
            signInFriend();
            Send(new AcceptFriendRequestCommand(token));
        }

        // Job 10: public and friends' rides.
        [Fact]
        public void PublicAndFriendsRidesShowAroundThePlaceByModeAndOpenTheirSummary()
        {
            SignInNew("Olga");
            var olga = Email;
            Ride("Garonne bike", WayVisibility.Public, WayMode.Bike, 44.84, -0.57, 44.86, -0.55);
            Ride("Quays walk", WayVisibility.Public, WayMode.Walking, 44.84, -0.57, 44.845, -0.56);
            Ride("Olga's friends ride", WayVisibility.Friends, WayMode.Bike, 44.83, -0.58, 44.82, -0.60);
            Ride("Olga's secret", WayVisibility.Private, WayMode.Bike, 44.83, -0.58, 44.80, -0.60);
            // Paul becomes Olga's friend, and the rest of the test runs as Paul.
            BeFriendOf(() => SignInNew("Paul"));
            try
            {
                var screen = Do("tap btn_menu", "menu my_rides", "type txtAutoComplete Bordeaux", "choose txtAutoComplete 0");
                Has(screen, "Public rides", "circle");
                // Only the public bike ride matches: bike is the mode shown, and the other rides
                // are walking, friends-only or private.
                Assert.Single(phone.Maps.Single().Polylines);
                screen = Do("line 0");
                // The author is shown by the local part of Olga's email address.
                Has(screen, "\"Garonne bike\"", "\"By " + olga.Split('@')[0] + "\"", "\"1 h 30 min\"");
                screen = Do("tap btnClose", "tap btn_rideMode", "tap btn_walking_mode", "line 0");
                Assert.Single(phone.Maps.Single().Polylines);
                Has(screen, "\"Quays walk\"");
                Do("back", "tap btn_rideMode", "tap btn_motorcycle_mode");
                // None of the rides is a motorcycle ride, so no line is drawn.
                Assert.Empty(phone.Maps.Single().Polylines);

                screen = Do("back", "tap btn_menu", "menu public_rides");
                Has(screen, "Rides of my friends");
                // Only the friends-only ride is listed; the private one never appears.
                Assert.Single(phone.Maps.Single().Polylines);
                screen = Do("line 0");
                Has(screen, "\"Olga's friends ride\"");
                Assert.DoesNotContain("secret", screen);
            }
            finally
            {
                // Moves the map back to the device position, because the phone and its map outlive
                // this test.
                In("tap btnMyPosition");
            }
        }

        // Job 11: my rides.
        [Fact]
        public void MyRidesListOpensEditsDuplicatesDeletesAndCopiesARideBackwards()
        {
            SignInNew("Mia");
            Ride("Lake tour", WayVisibility.Private, WayMode.Bike, 48.80, 2.10, 48.83, 2.20);
            var screen = Do("tap btn_menu", "menu menu_all_rides");
            Has(screen, "\"Lake tour\"");
            Has(Do("item myWays 0"), "#txt_wayName \"Lake tour\"");

            // The row's own menu button and a long press on the row open the same popup menu.
            screen = Do("back", "item myWays 0 btnWayMenu", "menu poppupEdit");
            Has(screen, "== WayActivity", "#txt_wayName \"Lake tour\"");

            screen = Do("back", "hold myWays 0", "menu poppupDupplicate");
            // The duplicate opens the creation form with the name and duration copied.
            Has(screen, "== CreateDirectionActivity", "#txt_wayName \"Lake tour\"", "\"1 h 30 min\"");
            screen = Do("type txt_wayName Lake tour again", "tap btn_createWay");
            Has(screen, "== MyRidesActivity", "\"Lake tour again\"");

            // A recycled row, as when the list scrolls, opens one menu, for the ride it shows now.
            var rides = phone.Find<Android.Widget.ListView>("myWays").Adapter;
            // Row 0's view is passed back as the recycled view for row 1, as a scrolling list
            // does. One click must open one popup, and it must edit ride 1.
            rides.GetView(1, rides.GetView(0, null, null), null).FindViewById<Android.Views.View>(VellaTec.AndroidApp.Resource.Id.btnWayMenu).PerformClick();
            Assert.Single(Regex.Matches(Do("wait"), "popup menu:"));
            Has(Do("menu poppupEdit"), "#txt_wayName \"" + ((VellaTec.AndroidApp.Adapters.WaySummaryAdapter)rides).GetItem(1).Name + "\"");
            Do("back");

            screen = Do("hold myWays 0", "menu poppupViewStatistic");
            // The statistic menu entry opens a reversed copy of the ride, named with "(return)".
            Has(screen, "#txt_wayName \"Lake tour (return)\"");
            screen = Do("tap btn_createWay");
            Has(screen, "\"Lake tour (return)\"");
            var reverse = Send(new GetMyWaysCommand()).Single(w => w.Name == "Lake tour (return)");
            // The reversed ride starts where the original ended, 48.83, compared to 3 decimal
            // places.
            Assert.Equal(48.83, GeoCoordinate.DecodePoints(reverse.EncodedPoints).First().Latitude, 3);
            // The original, the duplicate and the reversed copy.
            Assert.Equal(3, phone.Find<Android.Widget.ListView>("myWays").Count);

            screen = Do("hold myWays 0", "menu poppupDelete");
            Has(screen, "Do you want to delete this ride?");
            screen = Do("answer yes");
            Has(screen, "toast: The ride has been deleted.");
            // The deleted ride is gone from the list, leaving two.
            Assert.Equal(2, phone.Find<Android.Widget.ListView>("myWays").Count);
        }

        // Job 12: a ride from map points.
        [Fact]
        public void RideFromMapPointsIsComputedAndSavedWithNameDateAndDuration()
        {
            SignInNew("Dan");
            var screen = Do("tap btn_menu", "menu menu_all_rides", "tap addButton", "tap addDirection", "tap btnCurrentMode", "tap btnWalking",
                "mapclick 48.85 2.35", "mapclick 48.87 2.38", "mapclick 48.88 2.40");
            // A third map click on a free account asks about upgrading, and answering no keeps the
            // first two points.
            Has(screen, "Free accounts can set two points");
            screen = Do("answer no", "tap direction");
            Assert.Equal(2, phone.Maps.Single().Markers.Count);
            Assert.Single(phone.Maps.Single().Polylines);
            // Distance and time are shown in km or miles, depending on the unit preference.
            Assert.Matches("#txtDirectionInfos \"[0-9.]+ (km|miles) / [0-9]+ min\"", screen);

            screen = Do("tap save", "type txt_wayName ab", "tap btn_createWay");
            // The two-letter name is refused: the form stays open and shows an error toast.
            Has(screen, "== CreateDirectionActivity", "toast: An error occurred");
            // The spinner items are chosen by index, giving 1 h and 15 min here.
            screen = Do("type txt_wayName Canal ride", "tap txt_wayDate", "date 2030-05-06", "time 7:30",
                "tap txt_wayDuration", "item spinnerHours 1", "item spinnerMinutes 15", "tap btnOk", "tap btn_createWay");
            Has(screen, "== MyRidesActivity");
            screen = Do("item myWays 0");
            Has(screen, "#txt_wayName \"Canal ride\"", "May 6, 7:30 AM\"", "#txt_wayDuration \"1 h 15 min\"");
        }

        // Job 13: a walking area ride.
        [Fact]
        public void WalkingAreaRideIsDrawnAsACircleAndSavedEveryWeek()
        {
            SignInNew("Wes");
            var screen = Do("tap btn_menu", "menu menu_all_rides", "tap addButton", "tap addWalking", "tap btnCurrentMode", "tap btnWalking",
                "mapclick 48.85 2.35", "mapclick 48.86 2.35");
            // The second click is 0.01° of latitude north of the first, which is about 1112 m on
            // the earth's surface, and that distance becomes the radius.
            Has(screen, "radius 1112 m");
            screen = Do("tap btnSave", "type txt_wayName Park walk", "check isRecurrent", "tap txt_wayDate", "time 18:15",
                "check chkDay1", "check chkDay3", "tap btnOk");
            // Checked days 1 and 3 are shown as "Mo, We" after the time.
            Has(screen, "#txt_wayDate \"6:15 PM on Mo, We\"");
            screen = Do("tap btn_createWay");
            Has(screen, "== MyRidesActivity");
            screen = Do("item myWays 0");
            // The duration was never set, so the default of one hour is saved. Walking areas have
            // no visibility field.
            Has(screen, "#txt_wayName \"Park walk\"", "#txt_wayDate \"6:15 PM on Mo, We\"", "#txt_wayDuration \"1 h 0 min\"");
            Assert.DoesNotContain("txt_wayVisibility", screen);
        }

        // Job 14: a ride's details.
        [Fact]
        public void RideDetailsAreEditedAndSaved()
        {
            SignInNew("Eva");
            Ride("Hill climb", WayVisibility.Private, WayMode.Bike, 48.80, 2.10, 48.83, 2.20);
            var screen = Do("tap btn_menu", "menu menu_all_rides", "item myWays 0");
            Has(screen, "#txt_wayVisibility \"Private\"");
            screen = Do("type txt_wayName Hill repeats", "type txt_wayDescription Three times up", "tap txt_wayDate", "date 2030-06-04", "time 6:45",
                "tap txt_wayDuration", "item spinnerHours 2", "item spinnerMinutes 0", "tap btnOk",
                "tap txt_wayVisibility", "item dialogList 1", "item spinnerDeparturePrivacy 2", "tap btnOk", "check isActive", "tap btn_updateWay");
            Has(screen, "toast: Your changes have been saved.");
            screen = Do("back", "item myWays 0");
            Has(screen, "#txt_wayName \"Hill repeats\"", "#txt_wayDescription \"Three times up\"", "Jun 4, 6:45 AM\"",
                "#txt_wayDuration \"2 h 0 min\"", "#txt_wayVisibility \"Friends\"", "#isActive [ ]");
            // Opening the visibility dialog again shows the saved departure privacy still
            // selected.
            Has(Do("tap txt_wayVisibility", "item dialogList 1"), "#spinnerDeparturePrivacy selected 2");
            Do("tap btnOk");
        }

        // Job 15: sharing a ride; a friend request from the ride.
        [Fact]
        public void RideIsSharedWithAFriendAndAFriendRequestIsSent()
        {
            SignInNew("Sam");
            var sam = Email;
            Ride("Shared loop", WayVisibility.Private, WayMode.Bike, 48.80, 2.10, 48.83, 2.20);
            var screen = Do("tap btn_menu", "menu menu_all_rides", "item myWays 0", "tab 1");
            // With no friends yet, the sharing tab has no save button.
            Assert.DoesNotContain("fab_save", screen);
            screen = Do("tap addFriend");
            // Adding a friend opens a plain-text share with a friend-request link.
            Assert.Matches("opened: SEND text/plain .*Join my rides on VellaTec: https://app.example/friendrequest/\\S+", screen);

            // Sam created the request, so Tia accepts it, and then Sam is signed back in.
            BeFriendOf(() => SignInNew("Tia"));
            var tia = Email.Split('@')[0];
            SignInAs(sam);
            screen = Do("tap btn_menu", "menu menu_all_rides", "item myWays 0", "tab 1");
            // Tia is listed with a plus icon until the ride is shared with her.
            Has(screen, "\"" + tia + "\"", "img=plus_white");
            screen = Do("item listViewFriend 0", "tap fab_save");
            Has(screen, "toast: Your changes have been saved.");
            screen = Do("back", "item myWays 0", "tab 1");
            // After saving, her row shows a check icon.
            Has(screen, "img=checkIcon");
        }

        // Job 16: friends.
        [Fact]
        public void FriendRequestLinkIsAcceptedListedAndRevoked()
        {
            SignInNew("Fay");
            var fay = Email.Split('@')[0];
            var screen = Do("tap btn_menu", "menu my_friends");
            Assert.Equal(0, phone.Find<Android.Widget.ListView>("listViewFriend").Count);
            screen = Do("tap addFriend");
            // The link is taken from the share text on the screen.
            var link = Regex.Match(screen, "https://app.example/friendrequest/\\S+").Value;
            Assert.NotEmpty(link);

            SignInNew("Gus");
            // Gus opens Fay's link, which accepts the request and lists Fay.
            screen = Do("open " + link);
            Has(screen, "== MyFriendsActivity", "toast: You are now friends.", "\"" + fay + "\"");
            screen = Do("item listViewFriend 0");
            // Tapping a friend asks to remove them; answering yes empties the list.
            Has(screen, "Remove a friend");
            Do("answer yes");
            Assert.Equal(0, phone.Find<Android.Widget.ListView>("listViewFriend").Count);
        }

        // Job 21: Strava imports; exploring needs premium.
        [Fact]
        public void StravaIsConnectedAndItsTrainingsRoutesSegmentsAndExploreLeadToTheRideForm()
        {
            SignInNew("Kim");
            // `browse` completes the Strava authorization in the simulated browser.
            var screen = Do("tap btn_menu", "menu menu_strava", "tap btn_strava_connect", "browse");
            Has(screen, "toast: Strava is connected.");
            // Explore is hidden until the account is premium.
            Assert.DoesNotContain("btnStravaExplore", screen);
            screen = Do("tap btnStravaTrainings", "line 0");
            // Each Strava source fills the ride form with the name the API replacement returns.
            Has(screen, "#txt_wayName \"Bois de Boulogne loop\"");
            screen = Do("back", "back", "tap btn_menu", "menu menu_all_rides", "tap addButton", "tap addStrava", "tap btnStravaRoutes", "line 0");
            Has(screen, "#txt_wayName \"Seine banks\"");
            screen = Do("back", "back", "tap addButton", "tap addStrava", "tap btnStravaStarSegments", "item segment_list 0");
            Has(screen, "#txt_wayName \"Montmartre climb\"");

            // The simulated billing and the API's purchase acceptance are static switches, so both
            // are turned off again in `finally` for later tests.
            BillingClient.SetPaid(true);
            ApiHost.AcceptPurchases(true);
            try
            {
                screen = Do("back", "back", "back", "tap btn_menu", "menu menu_upgrade", "tap btn_subscribe");
                Has(screen, "subscription is active");
            }
            finally
            {
                BillingClient.SetPaid(false);
                ApiHost.AcceptPurchases(false);
            }
            // `camera` moves the map to latitude, longitude and zoom, so the search covers that
            // area.
            screen = Do("tap btn_menu", "menu menu_all_rides", "tap addButton", "tap addStrava", "tap btnStravaExplore", "camera 45.49 -73.58 12", "line 0");
            Has(screen, "#txt_wayName \"Camillien-Houde\"");
            Has(Do("tap btn_createWay"), "\"Camillien-Houde\"");
            // Disconnecting ends the test with Strava disconnected again.
            Has(Do("back", "tap btn_menu", "menu menu_strava", "tap btn_strava_disconnect"), "toast: Strava is disconnected.");
        }
    }
}
