/*
 * Device tests for the weather screens. Each test seeds data by running application commands
 * directly through Run. It then drives the app with the base class's In, passing command strings.
 * The screen text that In returns is checked with regular expressions. Sign-in, through SignIn or
 * SignInNew, must come before any seeding, since commands run under the current account. The
 * device-wide Preferences outlive a test, so tests that change them remove the keys in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MediatR;
using VellaTec.AndroidApp;
using VellaTec.AndroidApp.Adapters;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using Xamarin.Essentials;
using Xunit;

namespace VellaTec.Tests
{
    // The weather jobs: my week, an occurrence, forecast, radar, place and settings, driven on the device.
    public class WeatherJobTests : DeviceTestBase
    {
        /// <summary>
        /// Evaluated once when the class is first used, so every ride in every test is dated from
        /// the same day, with hours added to it.
        /// </summary>
        private static readonly DateTime tomorrow = DateTime.Now.Date.AddDays(1);

        public WeatherJobTests(PhoneFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Blocks on the async command with .Result and fails the test with the response's error
        /// code when Success is false. Otherwise it returns the response, so callers can read
        /// fields such as WayID or RequestToken.
        /// </summary>
        private static T Run<T>(IRequest<T> command) where T : IResponse, new()
        {
            var response = VellaTecApplication.Current.ExecuteCommandAsync(command).Result;
            Assert.True(response.Success, response.ErrorCode.ToString());
            return response;
        }

        // A ride as the app's direction screen creates it: a start and one step.
        private static int Ride(string name, double lat, double lon, DateTime date) =>
            Run(new CreateDirectionCommand(name, null, false, new GeoCoordinate(lat, lon), new List<DirectionStep> { new DirectionStep { Location = new GeoCoordinate(lat + 0.02, lon + 0.03) } },
                null, 0, date, TimeSpan.FromHours(1), new List<int>(), WayMode.Bike, WayVisibility.Private, 0, 0)).WayID;

        /// <summary>
        /// Removing the stored token first makes the launch go through sign-in again. This lets the
        /// fixed member account be switched back to after another account was used.
        /// </summary>
        private void SignIn(string email)
        {
            VellaTecApplication.Current.Resolve<IAccountTokenService>().RemoveAccountTokenAsync().Wait();
            Assert.Contains("== MainActivity", In("account " + email + " Member", "launch", "tap signInButton"));
        }

        /// <summary>
        /// Returns ride names in screen order. Since . stops at a line break, each capture ends at
        /// the last quote on its own line.
        /// </summary>
        private static List<string> Names(string screen) =>
            Regex.Matches(screen, "#weather_condition_ride_name \"(.*)\"").Select(m => m.Groups[1].Value).ToList();

        /// <summary>
        /// The [1-9]\d* part skips tiles reported with zero bytes. A failed match yields an empty
        /// string, which the radar test checks against.
        /// </summary>
        private static string Tile(string screen) => Regex.Match(screen, @"tiles (\S+) tile \S+: 256x256 [1-9]\d* bytes").Groups[1].Value;

        // Device-wide settings a test changes are forgotten for the next test.
        private static void Forget(params string[] keys)
        {
            // Preferences is the Xamarin.Essentials store, so a removed key reads as its default
            // in the next test.
            foreach (var key in keys)
                Preferences.Remove(key);
        }

        /// <summary>
        /// int.Parse throws when the field shows "--" or is absent, because the empty group value
        /// is not a number.
        /// </summary>
        private static int Temperature(string screen) => int.Parse(Regex.Match(screen, "#weather_temperature \"(-?\\d+)\"").Groups[1].Value);

        // Job 5: my week lists occurrences with weather, hides some for non-premium users, filters, toggles details, opens them.
        [Fact]
        public void MyWeekShowsFiltersAndOpensOccurrences()
        {
            SignInNew("Week");
            try
            {
                // Four rides two hours apart (8, 10, 12, 14) give the expected list order. Each
                // ride's step is offset from its start, e.g. Lyon 45.76,4.83 to 45.78,4.86.
                Ride("Lyon ride", 45.76, 4.83, tomorrow.AddHours(8));
                Ride("Paris ride", 48.85, 2.35, tomorrow.AddHours(10));
                Ride("Nice ride", 43.7, 7.26, tomorrow.AddHours(12));
                Ride("Lille ride", 50.63, 3.06, tomorrow.AddHours(14));
                var screen = In("launch");
                Assert.Equal(new[] { "Lyon ride", "Paris ride", "Nice ride", "Lille ride" }, Names(screen));
                // On this new account two of the four rides show the subscribe text and the other
                // two a temperature.
                Assert.Equal(2, Regex.Matches(screen, "Subscribe to see this forecast").Count);
                Assert.Equal(2, Regex.Matches(screen, "#weather_temperature \"-?\\d+\"").Count);

                Assert.Contains("#button_more_details img=ic_hide_details", In("tap button_more_details"));
                // The detail toggle survives a relaunch. Its state is kept under
                // PREFERENCE_WEATHER_VIEW, which the finally block forgets.
                Assert.Contains("#button_more_details img=ic_hide_details", In("launch"));
                Assert.Contains("#button_more_details img=ic_more_details", In("tap button_more_details"));

                // A recycled drop-down row, as when the list scrolls, shows and toggles the way at its new position.
                In("drawer filter_drawer");
                var ways = (EntityFilterAdapter)phone.Find<Android.Widget.Spinner>("spinner_ways").Adapter;
                // The row built for position 0 is passed back as convertView for position 2. The
                // adapter must rebind it to the third ride rather than keep the first ride's
                // title.
                var row = ways.GetDropDownView(2, ways.GetDropDownView(0, null, null), null);
                Assert.Equal("Nice ride", row.FindViewById<Android.Widget.TextView>(Resource.Id.textViewTitle).Text);
                // Checking the recycled row's box filters the list to that ride alone.
                row.FindViewById<Android.Widget.CheckBox>(Resource.Id.checkboxFilter).PerformClick();
                Assert.Equal(new[] { "Nice ride" }, Names(In("drawer filter_drawer")));
                Assert.Equal(4, Names(In("drawer filter_drawer", "tap btn_remove_filters")).Count);

                // The alert filter keeps the rides whose weather carries the alert.
                var warnings = Run(new GetMyWayOccurencesCommand()).ToDictionary(o => o.WayName, o => o.Weather.Warning);
                // If every ride's warning is Rain, the first alert entry (index 0) is checked and
                // compared with Clear rides. Otherwise index 3 is checked and compared with Rain
                // rides. Expected names keep the dictionary's insertion order of the command's
                // results.
                var alert = warnings.Values.All(w => w == WeatherWarningType.Rain) ? 0 : 3;
                In("drawer filter_drawer", "item spinner_alerts " + alert + " checkboxFilter");
                var expected = warnings.Where(w => w.Value == (alert == 0 ? WeatherWarningType.Clear : WeatherWarningType.Rain)).Select(w => w.Key);
                Assert.Equal(expected, Names(In("drawer filter_drawer")));
                Assert.Equal(4, Names(In("drawer filter_drawer", "tap btn_remove_filters")).Count);

                Assert.Contains("#occurrenceTitle \"Paris ride\"", In("item my_ways 1"));
                // Row 0 is one of the rides hidden behind the subscription, so opening it leads to
                // the subscription screen, not the occurrence.
                Assert.Contains("== SubsriptionActivity", In("back", "item my_ways 0"));
                In("back");
            }
            finally
            {
                Forget("PREFERENCE_MY_WEEK_FILTER", "PREFERENCE_WEATHER_VIEW");
            }
        }

        // Job 6: an occurrence shows weather along the ride; the owner moves, shares and deletes, a member unfollows.
        [Fact]
        public void OccurrenceShowsWeatherAndIsManaged()
        {
            // The member account comes first so its friend-request token can be accepted by the
            // owner. The same address is signed into again at the end.
            const string member = "weather.member@example.com";
            SignIn(member);
            Ride("Member ride", 48.85, 2.35, tomorrow.AddHours(7));
            var token = Run(new CreateFriendRequestCommand()).RequestToken;
            SignInNew("Owner");
            Run(new AcceptFriendRequestCommand(token));
            Ride("Morning ride", 45.76, 4.83, tomorrow.AddHours(8));
            var shared = Ride("Shared ride", 48.85, 2.35, tomorrow.AddHours(10));
            Ride("Evening ride", 43.7, 7.26, tomorrow.AddHours(18));
            // The shared ride is sent to every friend of the owner, which here is just the member.
            Run(new ShareWayCommand(shared, Run(new ListFriendsCommand()).Friends.Select(f => f.RelationshipID).ToList()));

            Assert.Contains("#occurrenceTitle \"Shared ride\"", In("launch", "item my_ways 1"));
            // Marker 2 first shows the ride's 10:00 start. Moving the chart trackball to 6 moves
            // it to 10:30.
            Assert.Matches("weather_condition_occurence_date \".*10:00", In("marker 2"));
            Assert.Matches("weather_condition_occurence_date \".*10:30", In("tap closeButton", "track occurrenceChart 6", "marker 2"));
            Assert.Contains("#summaryWayName \"Shared ride\"", In("tap closeButton", "tap occureneInfoButton"));
            Assert.Contains("opened: VIEW google.navigation:q=", In("tap closeButton", "tap occurrenceGmapsButton"));
            Assert.Matches("opened: CHOOSER .*SEND image/png", In("tap occurrenceShareButton"));
            // Editing moves the shared ride to 11:00 tomorrow. The next check expects the new time
            // two lines above the ride's name after a refresh.
            Assert.Contains("toast:", In("tap occurrenceEditButton", "answer ok", "date " + tomorrow.ToString("yyyy-MM-dd"), "time 11:00"));
            Assert.Matches("occurence_date \".*11:00.*\\n.*\\n.*\"Shared ride\"", In("back", "refresh swipe_refresh_layout"));

            // Item 2 is the 18:00 evening ride, so deleting it leaves the morning and shared
            // rides.
            In("item my_ways 2", "tap occurenceDeleteButton");
            Assert.Equal(new[] { "Morning ride", "Shared ride" }, Names(In("answer ok")));

            SignIn(member);
            // For the member, the 07:00 Member ride sorts before the shared ride, now at 11:00,
            // which therefore sits at row 1 without an edit button.
            var screen = In("item my_ways 1");
            Assert.Contains("#occurrenceTitle \"Shared ride\"", screen);
            Assert.DoesNotContain("occurrenceEditButton", screen);
            // The member's delete removes only the shared ride from their list, leaving their own
            // ride.
            Assert.Equal(new[] { "Member ride" }, Names(In("tap occurenceDeleteButton", "answer ok")));
        }

        // Job 6: on a one-way ride, a wind marker comes back after each 150 m of steps.
        [Fact]
        public void OneWayRideShowsWindAgainEvery150Metres()
        {
            SignInNew("Wind");
            // The early ride at 07:00 puts the short-step ride at row 1.
            Ride("Early ride", 48.85, 2.35, tomorrow.AddHours(7));
            // Each step adds 0.00054 degrees of latitude, about 60 m, giving six steps over
            // roughly 360 m.
            var steps = Enumerable.Range(1, 6).Select(i => new DirectionStep { Location = new GeoCoordinate(48.85 + i * 0.00054, 2.35) }).ToList();
            Run(new CreateDirectionCommand("Short steps", null, false, new GeoCoordinate(48.85, 2.35), steps, null, 0, tomorrow.AddHours(9), TimeSpan.FromHours(1), new List<int>(), WayMode.Bike, WayVisibility.Private, 0, 0));

            In("launch", "item my_ways 1");

            // Start and end, weather on the start and the six 60 m steps, wind on the start, the first step and the fourth.
            Assert.Equal(12, phone.Maps.Single().Markers.Count);
        }

        // Job 7: the forecast charts the short range; the other ranges raise the premium offer.
        [Fact]
        public void ForecastChartsTheShortRangeAndOffersTheOthers()
        {
            SignInNew("Sky");
            var screen = In("tab main_tabs 1");
            Assert.Contains("1 \"Short range\"*", screen);
            // The short-range chart must plot at least one temperature point.
            Assert.Matches("FastLineSeries \"Temp.\" [1-9]\\d* points", screen);
            Assert.Contains("#weather_condition_ride_name \"Paris\"", screen);
            Assert.DoesNotContain("\"--\"", screen);
            // Before the trackball moves, no field shows "--". Tracking to point 10 leaves the
            // temperature unknown.
            Assert.Contains("#weather_temperature \"--\"", In("track chartControl 10"));
            Assert.Contains("== SubsriptionActivity", In("tap conditionView"));
            // Opening the second range tab shows the subscribers message, and accepting it leads
            // to the subscription screen.
            Assert.Contains("subscribers", In("back", "tab tabLayout 2"));
            Assert.Contains("== SubsriptionActivity", In("answer ok"));
            Assert.Contains("1 \"Short range\"*", In("back"));
        }

        // Job 8: the radar has an overlay per time step, the trackball picks it, past the free points comes the offer.
        [Fact]
        public void RadarShowsTheTimeStepsAndOffersPremium()
        {
            SignInNew("Radar");
            Assert.Contains("(24 hidden tile overlays)", In("tab main_tabs 2"));
            // Each trackball step shows a different tile layer, and Tile returns an empty string
            // when no non-empty tile is drawn.
            var first = Tile(In("track radarChart 1"));
            var second = Tile(In("track radarChart 2"));
            Assert.NotEqual("", first);
            Assert.NotEqual(first, second);
            // Step 3 is past the free points: the offer appears and the displayed tile stays the
            // one from step 2.
            var screen = In("track radarChart 3");
            Assert.Contains("subscribers", screen);
            Assert.Equal(second, Tile(screen));
            Assert.Contains("== SubsriptionActivity", In("answer ok"));
            In("back");
        }

        // Job 9: a searched place is selected for the weather screens; my position goes back to the device's place.
        [Fact]
        public void PlaceSearchSelectsAndMyPositionReturns()
        {
            SignInNew("Place");
            try
            {
                Assert.Contains("suggestion 0: Lyon, FR", In("tab main_tabs 1", "type place_autocomplete Lyon"));
                Assert.Contains("#weather_condition_ride_name \"Lyon\"", In("choose place_autocomplete 0"));
                // The chosen place also moves the radar camera to Lyon's coordinates.
                Assert.Contains("map camera 45.764,4.8357", In("tab main_tabs 2"));
                // After the device location is set to Marseille, the my-position button recenters
                // the map there and the forecast follows.
                Assert.Contains("map camera 43.2965,5.3698", In("location 43.2965 5.3698", "tap btnMyPosition"));
                Assert.Contains("#weather_condition_ride_name \"Marseille\"", In("tab main_tabs 1"));
            }
            finally
            {
                // PREFERENCE_PLACE is forgotten so later tests start from the device's own place.
                Forget("PREFERENCE_PLACE");
            }
        }

        // Job 19: the temperature unit reaches the forecast; theme and language restart the main screen.
        [Fact]
        public void SettingsReachTheWeatherAndRestartMain()
        {
            // A new main screen, alone in its task.
            const string restarted = "^(\\(passed .*\\)\\r?\\n)?== MainActivity\\r?\\n";
            // The pattern is anchored with ^ and has no Multiline option, so the main screen must
            // be the first entry, after at most one "(passed ...)" line.
            SignInNew("Settings");
            try
            {
                var screen = In("tap btn_menu", "menu menu_settings", "pref PREFERENCE_TEMPERATURE Celsius", "back", "tab main_tabs 1");
                Assert.Contains("img=celsius", screen);
                var celsius = Temperature(screen);
                screen = In("tap btn_menu", "menu menu_settings", "pref PREFERENCE_TEMPERATURE Fahrenheit", "back", "tab main_tabs 0", "tab main_tabs 1");
                Assert.Contains("img=us", screen);
                // Fahrenheit is C × 1.8 + 32, allowed ±3 for rounding. For example, 20 °C must
                // read between 65 and 71 °F.
                Assert.InRange(Temperature(screen), celsius * 1.8 + 29, celsius * 1.8 + 35);

                Assert.Matches(restarted, In("tap btn_menu", "menu menu_settings", "pref PREFERENCE_THEME Dark"));
                Assert.Matches(restarted, In("tap btn_menu", "menu menu_settings", "pref PREFERENCE_LANGUAGE French"));
                // French short weekday names with a trailing dot show the language reached the
                // forecast dates.
                Assert.Matches("occurence_date \"(lun|mar|mer|jeu|ven|sam|dim)\\.", In("tab main_tabs 1"));
            }
            finally
            {
                // The unit, theme and language keys are removed so later tests see default
                // settings again.
                Forget("PREFERENCE_TEMPERATURE", "PREFERENCE_THEME", "PREFERENCE_LANGUAGE");
            }
        }
    }
}
