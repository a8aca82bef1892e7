using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using Xunit;

namespace VellaTec.Tests
{
    // The API replacement on a free loopback port, started once for the collection.
    public class ApiFixture : IAsyncLifetime
    {
        private WebApplication api;

        public string ApiUrl { get; private set; }

        public async Task InitializeAsync()
        {
            api = await VellaTecApi.ApiHost.StartAsync("http://127.0.0.1:0");
            ApiUrl = api.Urls.First();
        }

        public async Task DisposeAsync() => await api.DisposeAsync();
    }

    [CollectionDefinition("VellaTec")]
    public class VellaTecCollection : ICollectionFixture<ApiFixture>
    {
    }

    // The app's part handed to the library: records what the library asks of the device.
    public class RecordingDeviceService : IDeviceService
    {
        public HttpClient HttpClient { get; } = new HttpClient();

        public List<ErrorCode> Errors { get; } = new List<ErrorCode>();

        public int SplashRedirects { get; private set; }

        public void NotifyError(ErrorCode errorCode) => Errors.Add(errorCode);

        public void RedirectToSplashScreen() => SplashRedirects++;
    }
}
