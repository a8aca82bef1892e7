/*
 * Drives the app on a device double through its account flows: launch routing, Google sign-in,
 * sign-out, account editing, notification settings, push registration, subscriptions, menu links,
 * offline caching and expired sessions. Every test signs in through SignInNew, feeds text commands
 * to In and asserts on the screen text In returns, taking expected wording from the app's string
 * resources through S. Billing and purchase acceptance are static switches, so the tests that turn
 * them on turn them off again in finally blocks. Some steps bypass the UI and use services
 * resolved from the running application, such as the account token store or cached responses.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.BillingClient.Api;
using VellaTec.AndroidApp;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using VellaTecApi;
using Xunit;

namespace VellaTec.Tests
{
    // Sign-in, account, subscription, push and the side menu's jobs, driven on the device.
    public class AccountJobTests : DeviceTestBase
    {
        public AccountJobTests(PhoneFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// The running application, whose service container lets tests read and change client state
        /// directly.
        /// </summary>
        private static VellaTecApplication App => VellaTecApplication.Current;

        /// <summary>
        /// Expected toasts and texts come from the app's resources, so the assertions follow
        /// whatever those strings hold.
        /// </summary>
        private static string S(int id) => ActivityHost.Application.Resources.GetString(id);

        /// <summary>
        /// Opens the side menu and picks the item in one In call, returning what that call reports.
        /// </summary>
        private string Menu(string item) => In("tap btn_menu", "menu " + item);

        // The registration id the device keeps, checked against the API: it updates only a device it registered for this user.
        private static async Task<bool> RegisteredAsync(string handle)
        {
            var settings = await App.Resolve<IStorageService>().GetPreferenceAsync<NotificationGlobalSettings>("PREFERENCE_NOTIFICATION_GLOBAL_SETTINGS");
            // A different handle or a missing registration id means this token was never
            // registered, so the API is not asked.
            if (settings?.Handle != handle || settings.RegistrationId == null) return false;
            return (await App.Resolve<IMeltevelDeviceService>().UpdateDeviceAsync(settings.RegistrationId, handle, MobilePlatform.Android)).Success;
        }

        [Fact]
        public async Task StartRoutesToLoginOrToMainAfterSyncingAKeptPurchase()
        {
            // Without a stored account token the launch must land on LoginActivity.
            await App.Resolve<IAccountTokenService>().RemoveAccountTokenAsync();
            Assert.Contains("== LoginActivity", In("launch"));

            SignInNew("Starter");
            try
            {
                BillingClient.SetPaid(true);
                // Billing reports paid but the API still refuses purchases, so subscribing fails
                // with the SubscriptionNotFound text; both screen texts are joined so the toast is
                // found after either step.
                Assert.Contains(S(Resource.String.webservice_errorCode_SubscriptionNotFound), Menu("menu_upgrade") + In("tap btn_subscribe"));
                In("back");
                ApiHost.AcceptPurchases(true);

                // Once the API accepts the kept purchase, the relaunch passes the splash to
                // MainActivity, the app is premium and the menu drops the upgrade item.
                var screen = In("launch");
                Assert.Contains("(passed SplashScreenActivity)", screen);
                Assert.Contains("== MainActivity", screen);
                Assert.True(await App.IsPremiumAsync());
                Assert.DoesNotContain("#menu_upgrade", In("tap btn_menu"));
            }
            finally
            {
                // These switches are static, so they are reset even when an assertion fails;
                // otherwise later tests would start as paid.
                BillingClient.SetPaid(false);
                ApiHost.AcceptPurchases(false);
            }
        }

        [Fact]
        public void GoogleSignInWelcomesOrShowsTheRefusal()
        {
            var screen = SignInNew("Greta");
            Assert.Contains("toast: " + S(Resource.String.welcome) + " Greta !", screen);

            // Wait is used because this test is synchronous; without the token the next launch
            // shows the login screen.
            App.Resolve<IAccountTokenService>().RemoveAccountTokenAsync().Wait();
            try
            {
                // With no account the sign-in leaves the login screen in place; with the "nobody"
                // account the API's refusal appears as the incorrect email or password toast.
                In("account none", "launch");
                Assert.Contains("== LoginActivity", In("tap signInButton"));
                screen = In("account nobody", "tap signInButton");
                Assert.Contains("== LoginActivity", screen);
                Assert.Contains("toast: " + S(Resource.String.webservice_errorCode_thisEmailOrPasswordIsIncorrect), screen);
            }
            finally
            {
                // Restores the device's sign-in account for the tests that follow.
                In("account rider@example.com Rider");
            }
        }

        [Fact]
        public void SignOutFromTheMenuStaysSignedOut()
        {
            SignInNew("Leaver");

            // Logout passes through LogoutActivity to login, and a fresh launch lands on login
            // too, so the token is gone.
            var screen = Menu("logout");
            Assert.Contains("LogoutActivity", screen);
            Assert.Contains("== LoginActivity", screen);
            Assert.Contains("== LoginActivity", In("launch"));
        }

        [Fact]
        public void AccountLoadsSavesAndRefusesAnInvalidTwitterName()
        {
            SignInNew("Ada");

            var screen = Menu("menu_account");
            // The pattern allows digits after the lower-cased name.
            Assert.Matches("#txtUsername \"ada\\d+\"", screen);
            screen = In("type txtTwitter @ada_rides", "type txtInstagram ada.rides", "tap btnSave");
            Assert.Contains("toast: " + S(Resource.String.account_updated), screen);

            // Leaving and reopening the account screen reloads it, so these checks see what was
            // saved, not what was typed.
            screen = In("back", "tap btn_menu", "menu menu_account");
            Assert.Contains("#txtTwitter \"@ada_rides\"", screen);
            Assert.Contains("#txtInstagram \"ada.rides\"", screen);

            // An invalid Twitter name gives the generic error toast and no success toast, and the
            // reloaded screen still holds the earlier saved name.
            screen = In("type txtTwitter @a_handle_far_too_long", "tap btnSave");
            Assert.Contains("toast: " + S(Resource.String.webservice_errorCode_exceptionOcurred), screen);
            Assert.DoesNotContain(S(Resource.String.account_updated), screen);
            Assert.Contains("#txtTwitter \"@ada_rides\"", In("back", "tap btn_menu", "menu menu_account"));
        }

        [Fact]
        public void NotificationSettingsNeedPremiumThenLoadAndSave()
        {
            SignInNew("Nora");
            Assert.Contains("== SubsriptionActivity", Menu("menu_notifications"));
            try
            {
                // With both switches on, subscribing succeeds and returns to MainActivity; they
                // are reset in finally as in the first test.
                BillingClient.SetPaid(true);
                ApiHost.AcceptPurchases(true);
                var screen = In("tap btn_subscribe");
                Assert.Contains("toast: " + S(Resource.String.subscription_done), screen);
                Assert.Contains("== MainActivity", screen);
            }
            finally
            {
                BillingClient.SetPaid(false);
                ApiHost.AcceptPurchases(false);
            }

            var settings = Menu("menu_notifications");
            Assert.Contains("== NotificationActivity", settings);
            // Defaults before any save: daily notification off at 8:00 on weekdays, and the
            // bad-condition delay on item 4, "1 day before", shown disabled.
            Assert.Contains("#switchDaliyNotif [ ]", settings);
            Assert.Matches("#cronDailyNotif \"8:00.*on Mo, Tu, We, Th, Fr\"", settings);
            Assert.Contains("#spinnerWayBadConditionDelay selected 4 \"1 day before\" disabled", settings);
            // Turns both switches on and picks delay item 2 before saving.
            var saved = In("check switchDaliyNotif", "check switchWayBadConditionNotif", "item spinnerWayBadConditionDelay 2", "tap btnfSave");
            Assert.Contains("toast: " + S(Resource.String.info_notification_settings_saved), saved);

            settings = In("back", "tap btn_menu", "menu menu_notifications");
            Assert.Contains("#switchDaliyNotif [x]", settings);
            Assert.Contains("#switchWayBadConditionNotif [x]", settings);
            // The trailing newline ensures nothing such as "disabled" follows, so the spinner is
            // now enabled.
            Assert.Contains("#spinnerWayBadConditionDelay selected 2 \"8 hours before\"\n", settings);
        }

        [Fact]
        public async Task PushTokenRegistersTheDeviceAndEachMessagePostsItsNotification()
        {
            SignInNew("Paul");
            // A unique handle per run, so a registration left over from an earlier run cannot
            // satisfy the check.
            var handle = "push-" + Guid.NewGuid().ToString("N");
            In("token " + handle);
            Assert.True(await RegisteredAsync(handle));

            // Each push carries its notification type and a JSON message; the screen text lists
            // posted notifications by title and text.
            Assert.Contains("] Hello riders: New season", In("push notification=GlobalMessage message={\"TitleEn\":\"Hello riders\",\"TextEn\":\"New season\"}"));
            // Temperature 21.7 in the payload must appear as "21 °C", so the text drops the
            // decimals rather than rounding.
            Assert.Contains("] " + S(Resource.String.daily_notification_message_for_bad_weather) + ": 21 °C - ",
                In("push notification=DailyForecast message={\"PrecipitationProb\":40,\"Temperature\":21.7,\"BadWeatherCondition\":true,\"WeatherCondition\":\"Rain\"}"));
            Assert.Contains("] Evening ride " + S(Resource.String.proposition_ride_starting),
                In("push notification=OccurrenceStarting message={\"WayName\":\"Evening ride\",\"StartDate\":1700000000,\"Temperature\":12,\"PrecipitationProb\":10,\"WeatherCondition\":\"DrySky\"}"));
            // The bracketed name is the notification's class; 3 °C and 80 % come from the payload.
            Assert.Matches("\\[WayBadConditionNotification\\] .*: 3 °C - .*80 %",
                In("push notification=WayBadCondition message={\"WayName\":\"Evening ride\",\"StartDate\":1700000000,\"Temperature\":3,\"PrecipitationProb\":80,\"WeatherCondition\":\"Snow\"}"));

            // Each notification opens the closed app, also once another one was tapped.
            var last = ActivityHost.Notifications.Count - 1;
            foreach (var tapped in new[] { last - 2, last })
            {
                while (phone.Activity != null) In("back");
                Assert.Contains("== MainActivity", In("notif " + tapped));
            }

            // A token received offline registers at the next start, and the registration is kept.
            handle += "-offline";
            // A different handle keeps the earlier registration from satisfying the check; the
            // token arrives offline and registration must wait for the launch after going online.
            In("offline", "token " + handle, "online", "launch");
            Assert.True(await RegisteredAsync(handle));
        }

        [Fact]
        public async Task UnpaidSubscriptionLeavesTheUserNonPremium()
        {
            SignInNew("Ugo");

            // Billing is never set to paid here, so subscribing ends with the not-completed toast,
            // the user stays non-premium and notifications still lead to the subscription screen.
            var screen = Menu("menu_upgrade") + In("tap btn_subscribe");
            Assert.Contains("toast: " + S(Resource.String.subscription_not_completed), screen);
            Assert.False(await App.IsPremiumAsync());
            Assert.Contains("== SubsriptionActivity", In("back") + Menu("menu_notifications"));
        }

        [Fact]
        public void MenuLinksOpenTheirScreensAndPages()
        {
            SignInNew("Mia");

            Assert.Contains(S(Resource.String.help_text).Substring(0, 40), Menu("menu_help"));
            Assert.Contains(S(Resource.String.about_text), In("back") + Menu("menu_about"));
            In("back");
            // Links are not really opened; the device reports the intent action and target on an
            // "opened:" line.
            Assert.Contains("opened: VIEW market://details?id=com.rentetro.vellatec", Menu("rate_app"));
            Assert.Contains("opened: VIEW https://feedback.example", In("menu report_bug"));
            Assert.Contains("opened: VIEW https://www.messenger.com/", In("menu get_news"));
        }

        [Fact]
        public async Task OfflineShowsTheCachedListOrTheNoInternetNotice()
        {
            SignInNew("Olga");
            // Creates the way through the app's command instead of the UI: a private bike way with
            // one step, starting a day from now, lasting 40 minutes.
            var way = await App.ExecuteCommandAsync(new CreateDirectionCommand("Canal loop", null, false, new GeoCoordinate(48.85, 2.35), new List<DirectionStep> { new DirectionStep { Location = new GeoCoordinate(48.87, 2.37) } },
                null, 0, DateTime.Now.AddDays(1), TimeSpan.FromMinutes(40), new List<int>(), WayMode.Bike, WayVisibility.Private, 0, 0));
            Assert.True(way.Success);
            // Opening the list while online stores the response that the offline view reads later.
            Assert.Contains("Canal loop", Menu("menu_all_rides"));

            // Offline, the cached list still shows the way, next to the generic error toast from
            // the failed request.
            var screen = In("back", "offline", "tap btn_menu", "menu menu_all_rides");
            Assert.Contains("Canal loop", screen);
            Assert.Contains("toast: " + S(Resource.String.webservice_errorCode_exceptionOcurred), screen);

            // With the cached list removed there is nothing to show, so only the error toast
            // remains.
            App.Resolve<IStorageService>().RemovePreference(nameof(MyWaysResponse));
            screen = In("back", "tap btn_menu", "menu menu_all_rides");
            Assert.DoesNotContain("Canal loop", screen);
            Assert.Contains("toast: " + S(Resource.String.webservice_errorCode_exceptionOcurred), screen);

            // My week with no list at all: its filter drawer still opens and closes.
            var preferences = App.Resolve<IPreferenceService>();
            // The occurrences cache key includes the temperature and distance units, so it is
            // built from the current preferences to remove the same entry.
            App.Resolve<IStorageService>().RemovePreference($"{nameof(MyOccurrencesResponse)}-{await preferences.GetTemperatureUnitAsync()}-{await preferences.GetDistanceUnitAsync()}");
            Assert.DoesNotContain("Canal loop", In("launch", "drawer filter_drawer", "drawer filter_drawer"));
        }

        [Fact]
        public async Task ExpiredSessionSendsTheUserThroughTheSplashToLogin()
        {
            SignInNew("Eve");
            var tokens = App.Resolve<IAccountTokenService>();
            // Keeps the token value but sets its expiry one second in the past, so the next
            // request meets an expired session.
            await tokens.SetAccountTokenAsync((await tokens.GetAccountTokenAsync()).Value, DateTimeOffset.UtcNow.AddSeconds(-1).ToUnixTimeSeconds(), false);

            // Opening the account screen then routes through SplashScreenActivity to
            // LoginActivity.
            var screen = Menu("menu_account");
            Assert.Contains("SplashScreenActivity", screen);
            Assert.Contains("== LoginActivity", screen);
        }
    }
}
