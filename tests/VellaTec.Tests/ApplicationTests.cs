using System;
using System.Net.Http;
using System.Threading.Tasks;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using Xamarin.Essentials;
using Xunit;

namespace VellaTec.Tests
{
    // The device part the app would register.
    public class TestDeviceService : IDeviceService
    {
        public HttpClient HttpClient { get; } = new HttpClient();

        public void NotifyError(ErrorCode errorCode) { }

        public void RedirectToSplashScreen() { }
    }

    [Collection("VellaTec")]
    public class ApplicationTests
    {
        public ApplicationTests()
        {
            VellaTecApplication.Initialize(typeof(TestDeviceService).Assembly, new VellaTecConfiguration { ApiUrl = "http://127.0.0.1:5080" }, null);
        }

        private static async Task<bool> IsConnectedAsync()
        {
            var response = await VellaTecApplication.Current.ExecuteCommandAsync(new IsUserConnectedCommand());
            Assert.True(response.Success);
            return response.IsConnected;
        }

        [Fact]
        public async Task ConnectedOnlyWhileTheStoredTokenIsValid()
        {
            var tokens = VellaTecApplication.Current.Resolve<IAccountTokenService>();
            await tokens.RemoveAccountTokenAsync();
            Assert.False(await IsConnectedAsync());

            await tokens.SetAccountTokenAsync("token", DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds(), false);
            Assert.True(await IsConnectedAsync());

            await tokens.SetAccountTokenAsync("token", DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds(), false);
            Assert.False(await IsConnectedAsync());
            Assert.Null(await VellaTecApplication.Current.Resolve<IStorageService>().GetSecureAsync("SECURE_STORAGE_KEY_ACCOUNT_TOKEN"));
        }

        [Fact]
        public async Task InvalidCommandFailsWithTheValidatorErrorCode()
        {
            var pastDate = DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeSeconds();

            var response = await VellaTecApplication.Current.ExecuteCommandAsync(new UpdateOccurrenceCommand(1, pastDate));

            Assert.False(response.Success);
            Assert.Equal(ErrorCode.WAY_CRON_INVALID, response.ErrorCode);
        }

        [Fact]
        public async Task PositionIsTheDeviceLocationOrAPermissionError()
        {
            var localization = VellaTecApplication.Current.Resolve<ILocalizationService>();

            Geolocation.SetLocation(null);
            var none = await localization.GetPositionAsync();
            Assert.Equal((false, ErrorCode.LOCATION_NO_PERMISSION), (none.Success, none.ErrorCode));

            Geolocation.SetLocation(new Location(45.76, 4.84));
            var position = (await localization.GetPositionAsync()).Position;
            Geolocation.SetLocation(null);
            Assert.Equal((45.76, 4.84), (position.Latitude, position.Longitude));
        }
    }
}
