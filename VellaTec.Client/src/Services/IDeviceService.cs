using System.Net.Http;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    /// <summary>
    /// Implemented by the app: the HTTP client of the platform and the user notices.
    /// </summary>
    public interface IDeviceService : IService
    {
        HttpClient HttpClient { get; }

        void NotifyError(ErrorCode errorCode);

        void RedirectToSplashScreen();
    }
}
