/*
 * Checks the client library's command pipeline against the in-process API replacement: each test
 * builds commands as the app does and sends them through
 * `VellaTecApplication.ExecuteCommandAsync`, then checks the response's `Success` and `ErrorCode`.
 * The constructor re-initializes the application before every test and then puts back the shared
 * simulated state: network access on, no device location and no stored account token. Tests that
 * need a session call `SignInAsync` first. `RecordingDeviceService` stands in for the device, so
 * errors and splash-screen redirects pushed by the library can be counted. The API host is shared
 * by the whole collection, so data created by one test can still be there in the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using Xamarin.Essentials;
using Xunit;

namespace VellaTec.Tests
{
    // Commands sent as the app sends them, against the API replacement.
    [Collection("VellaTec")]
    public class ClientCommandTests
    {
        /// <summary>
        /// Static accessor because the application is a process-wide singleton that `Initialize`
        /// replaces.
        /// </summary>
        private static VellaTecApplication App => VellaTecApplication.Current;
        /// <summary>
        /// The cast holds only when the resolved `IDeviceService` is the recording type from the
        /// test assembly passed to `Initialize`.
        /// </summary>
        private static RecordingDeviceService Device => (RecordingDeviceService)App.Resolve<IDeviceService>();

        public ClientCommandTests(ApiFixture api)
        {
            // Runs before every test, because xUnit builds a new instance of the class for each
            // test; the URL is the loopback address the fixture's host bound.
            VellaTecApplication.Initialize(typeof(RecordingDeviceService).Assembly, new VellaTecConfiguration { ApiUrl = api.ApiUrl }, null);
            // Network, location and token are static simulated state that a previous test may have
            // changed, so all three are reset here.
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            Geolocation.SetLocation(null);
            App.Resolve<IAccountTokenService>().RemoveAccountTokenAsync().Wait();
        }

        private static async Task SignInAsync()
        {
            // The user name and password the API replacement accepts; the error code is the
            // assertion message, so a failed sign-in shows why.
            var response = await App.ExecuteCommandAsync(new AuthenticateCommand("tester", "vellatec-test"));
            Assert.True(response.Success, response.ErrorCode.ToString());
        }

        /// <summary>
        /// Builds a route with a fixed start and one step, by bike and private; only the name,
        /// date, duration and recurrence change between cases.
        /// </summary>
        private static CreateDirectionCommand Direction(string name, DateTime date, int minutes = 30, bool isRecurrent = false) =>
            new CreateDirectionCommand(name, null, isRecurrent, new GeoCoordinate(45.764, 4.8357), new List<DirectionStep> { new DirectionStep { Location = new GeoCoordinate(45.75, 4.85) } },
                null, 0, date, TimeSpan.FromMinutes(minutes), new List<int>(), WayMode.Bike, WayVisibility.Private, 0, 0);

        /// <summary>
        /// A walking area made of two points 0.001° of latitude apart.
        /// </summary>
        private static CreateWalkingCommand Walking(int minutes, DateTime date, bool isRecurrent = false) =>
            new CreateWalkingCommand("Lunch walk", null, isRecurrent, new List<GeoCoordinate> { new GeoCoordinate(45.764, 4.8357), new GeoCoordinate(45.765, 4.8357) },
                date, TimeSpan.FromMinutes(minutes), new List<int>(), WayMode.Walking);

        /// <summary>
        /// Each case pairs one invalid command with the single error code the validator must
        /// report. The dates are tomorrow unless the case is about the date, so only one rule fails
        /// in each case.
        /// </summary>
        public static IEnumerable<object[]> InvalidCommands()
        {
            var tomorrow = DateTime.Now.AddDays(1);
            yield return new object[] { Direction("", tomorrow), ErrorCode.WAY_NAME_REQUIRED };
            yield return new object[] { Direction("12345", tomorrow), ErrorCode.WAY_NAME_INVALID };
            yield return new object[] { Walking(0, tomorrow), ErrorCode.WAY_DURATION_INVALID };
            // A one-off walk that starts one minute in the past is reported as an invalid
            // schedule, not as an invalid date.
            yield return new object[] { Walking(30, DateTime.Now.AddMinutes(-1)), ErrorCode.WAY_CRON_INVALID };
            // Recurrent, but with an empty day list, so no valid schedule can be built.
            yield return new object[] { Direction("Weekly ride", tomorrow, isRecurrent: true), ErrorCode.WAY_CRON_INVALID };
            yield return new object[] { new UpdateAccountCommand("", null, null, null), ErrorCode.ACCOUNT_USERNAME_REQUIRED };
            yield return new object[] { new UpdateAccountCommand("two words", null, null, null), ErrorCode.ACCOUNT_USERNAME_INVALID };
            yield return new object[] { new UpdateAccountCommand("tester", "@a_handle_far_too_long", null, null), ErrorCode.ACCOUNT_TWITTER_INVALID };
            yield return new object[] { new UpdateAccountCommand("tester", null, "page-", null), ErrorCode.ACCOUNT_FACEBOOK_INVALID };
            yield return new object[] { new UpdateAccountCommand("tester", null, null, "a..b"), ErrorCode.ACCOUNT_INSTAGRAM_INVALID };
            // The occurrence time is a Unix time in seconds, one minute in the past.
            yield return new object[] { new UpdateOccurrenceCommand(1, DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeSeconds()), ErrorCode.WAY_CRON_INVALID };
        }

        [Theory]
        [MemberData(nameof(InvalidCommands))]
        public async Task ValidatorErrorCodeReachesTheResponse(object command, ErrorCode expected)
        {
            // The cast to `dynamic` makes the generic `ExecuteCommandAsync` bind to the command's
            // runtime type, because MemberData only hands the command over as `object`.
            IResponse response = await App.ExecuteCommandAsync((dynamic)command);
            // Comparing both values as one tuple makes a failure show the success flag and the
            // code together.
            Assert.Equal((false, expected), (response.Success, response.ErrorCode));
        }

        [Fact]
        public async Task OfflineReplaysTheLastReplyOrFailsWithoutOne()
        {
            var weather = new RequestWeatherCommand(new PlaceSummary { PlaceID = 2, CountryCode = "FR" });
            await SignInAsync();
            // Removes any earlier weather reply, so the first offline call has nothing to fall
            // back on.
            App.Resolve<IStorageService>().RemovePreference(nameof(WeatherPlace));
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            // Offline with nothing stored: the command fails outright.
            var none = await App.ExecuteCommandAsync(weather);
            Assert.Equal((false, ErrorCode.NO_INTERNET_ACCESS), (none.Success, none.ErrorCode));

            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            var online = await App.ExecuteCommandAsync(weather);
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            // Offline again after one online reply: the stored reply is returned as a success.
            var cached = await App.ExecuteCommandAsync(weather);

            Assert.True(online.Success && cached.Success);
            Assert.Equal(online.HourlyForecasts.Select(w => (w.Date, w.Temperature)), cached.HourlyForecasts.Select(w => (w.Date, w.Temperature)));
            // Exactly two notifications, in this order: the failure without a stored reply, then
            // the switch to offline mode when the stored reply is used.
            Assert.Equal(new[] { ErrorCode.NO_INTERNET_ACCESS, ErrorCode.OFFLINE_MODE }, Device.Errors);
        }

        [Fact]
        public async Task RefusedTokenGivesTokenExpiredAndTheSplashScreen()
        {
            // The expiry is an hour ahead, so the client sends the token and only the server's
            // refusal can reject it.
            await App.Resolve<IAccountTokenService>().SetAccountTokenAsync("unknown", DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds(), false);

            var response = await App.ExecuteCommandAsync(new GetMyWaysCommand());

            Assert.Equal((false, ErrorCode.ACCOUNT_TOKEN_EXPIRED), (response.Success, response.ErrorCode));
            // The refusal also sends the user to the splash screen exactly once.
            Assert.Equal(1, Device.SplashRedirects);
        }

        [Fact]
        public async Task ExpiredTokenCountsAsSignedOut()
        {
            await SignInAsync();
            var tokens = App.Resolve<IAccountTokenService>();
            // Keeps the token value but moves its expiry one second into the past, so the server
            // is never asked.
            await tokens.SetAccountTokenAsync((await tokens.GetAccountTokenAsync()).Value, DateTimeOffset.UtcNow.AddSeconds(-1).ToUnixTimeSeconds(), false);

            Assert.False((await App.ExecuteCommandAsync(new IsUserConnectedCommand())).IsConnected);
            // Checking the connection drops the expired token from secure storage.
            Assert.Null(await App.Resolve<IStorageService>().GetSecureAsync("SECURE_STORAGE_KEY_ACCOUNT_TOKEN"));
        }

        [Fact]
        public async Task StravaNeedsAStoredStravaCode()
        {
            // The key is the prefix followed by the enum value's name; removing it leaves no
            // Strava code stored.
            App.Resolve<IStorageService>().RemoveSecureValue("SECURE_STORAGE_EXCHANGE_TOKEN" + TokenExchangeType.Strava);

            var response = await App.ExecuteCommandAsync(new ListStravaActivitiesCommand());

            Assert.Equal((false, ErrorCode.StravaAuthRequired), (response.Success, response.ErrorCode));
        }

        [Fact]
        public async Task PlacePreferenceIsSetReadAndReset()
        {
            await SignInAsync();
            // The API replacement names this point "Lyon".
            Assert.True((await App.ExecuteCommandAsync(new SetPlacePreferenceCommand(4.84, 45.76))).Success);

            Assert.Equal("Lyon", (await App.ExecuteCommandAsync(new GetPlaceCommand())).Place?.Name);

            await App.ExecuteCommandAsync(new ResetPlacePreferenceCommand());
            var place = await App.ExecuteCommandAsync(new GetPlaceCommand());
            // Once the preference is reset, the place falls back to the device location. The
            // constructor cleared that location, so the command fails with a permission error.
            Assert.Equal((false, ErrorCode.LOCATION_NO_PERMISSION), (place.Success, place.ErrorCode));
        }

        [Fact]
        public async Task SignedInUserCreatesAWayAndSeesItsOccurrenceWithWeather()
        {
            await SignInAsync();
            Assert.True((await App.ExecuteCommandAsync(new IsUserConnectedCommand())).IsConnected);

            var way = await App.ExecuteCommandAsync(Direction("Morning ride", DateTime.Now.AddDays(1)));
            Assert.True(way.Success, way.ErrorCode.ToString());

            // Other tests may have left ways for this host, so the test picks the one occurrence
            // that belongs to the new way.
            var occurrence = Assert.Single(await App.ExecuteCommandAsync(new GetMyWayOccurencesCommand()), o => o.WayID == way.WayID);
            Assert.Equal("Morning ride", occurrence.WayName);
            // The weather is attached for the occurrence's own date, and the units follow the
            // user's temperature preference.
            Assert.Equal(occurrence.OccurrenceDate, occurrence.Weather.Date);
            Assert.Equal(await App.Resolve<IPreferenceService>().GetTemperatureUnitAsync(), occurrence.Units.TemperatureUnit);
        }

        [Fact]
        public async Task TilesArchiveHoldsTheTilesAroundThePositionForEachComingQuarter()
        {
            await SignInAsync();

            // Radar tiles at level 8 around the Lyon coordinate.
            var archive = await App.ExecuteCommandAsync(new GetTilesArchiveCommand(new GeoCoordinate(45.764, 4.8357), MapLayer.Radar, 8));

            // 24 time keys, 15 minutes apart (checked below), cover six hours.
            Assert.Equal(24, archive.Tiles.Count);
            // Keys are Unix milliseconds; the first one must lie between one minute before now and
            // fifteen minutes after.
            Assert.InRange(archive.Tiles.Keys.First() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -60 * 1000, 15 * 60 * 1000);
            // `Zip` pairs each key with the next one, so every gap must be exactly one quarter of
            // an hour.
            Assert.All(archive.Tiles.Keys.Zip(archive.Tiles.Keys.Skip(1)), d => Assert.Equal(15 * 60 * 1000, d.Second - d.First));
            var names = new[] { "130-90-8", "131-90-8", "132-90-8", "130-91-8", "131-91-8", "132-91-8", "130-92-8", "131-92-8", "132-92-8" };
            // A 3 by 3 block of tile names at level 8, each with the same set. Both sides are
            // sorted because the order of dictionary keys is not checked.
            Assert.All(archive.Tiles.Values, tiles => Assert.Equal(names.OrderBy(n => n), tiles.Keys.OrderBy(n => n)));
            // Every tile starts with the first four bytes of the PNG signature, so it is image
            // data and not an error body.
            Assert.All(archive.Tiles.Values.SelectMany(t => t.Values), png => Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4)));
        }

        [Fact]
        public async Task PositionIsTheDeviceLocationOrAPermissionError()
        {
            var localization = App.Resolve<ILocalizationService>();

            // The constructor cleared the simulated location, so no position can be read.
            var none = await localization.GetPositionAsync();
            Assert.Equal((false, ErrorCode.LOCATION_NO_PERMISSION), (none.Success, none.ErrorCode));

            Geolocation.SetLocation(new Location(45.76, 4.84));
            var position = (await localization.GetPositionAsync()).Position;
            // The location is cleared before the assertion, so a failure does not leave it set.
            Geolocation.SetLocation(null);
            Assert.Equal((45.76, 4.84), (position.Latitude, position.Longitude));
        }
    }
}
