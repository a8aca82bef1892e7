/*
 * Asks the API for the place at a coordinate and repeats the request until it succeeds, the device
 * is offline or a call limit is reached.
 */
using System;
using System.Net.Http;
using VellaTec.Client.Application.Model;
using MediatR;
using Microsoft.Extensions.Options;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public class MeltevelPlaceService : MeltevelApiServiceBase, IMeltevelPlaceService
    {
        public MeltevelPlaceService(IOptions<VellaTecConfiguration> configuration, IConnectivityService connectivityService, IDeviceService deviceService, IAccountTokenService accountTokenService, IStorageService storageService)
            : base(configuration, connectivityService, deviceService, accountTokenService, storageService)
        {

        }
        public async Task<GetPlaceResponse> GetPlaceAsync(double longitude, double latitude)
        {
            int calls = 0;
            GetPlaceResponse response = new GetPlaceResponse() { Success = false, ErrorCode = ErrorCode.INTERNAL_ERROR };
            // Trace: calls is checked before it is incremented, so the loop exits at the latest
            // when calls is 21. That allows at most 22 requests with 1.5 s between them, about
            // 31.5 s in all. The last response is returned whether or not it succeeded.
            while (true)
            {
                // ToString follows the current culture, so a comma decimal such as "4,35" is
                // changed to "4.35" before it goes into the query.
                response = await this.SendAsync<GetPlaceResponse>(HttpMethod.Get, "place" + string.Format("?longitude={0}", longitude.ToString().Replace(",", ".")) + string.Format("&latitude={0}", latitude.ToString().Replace(",", ".")), null, null, withAccessToken: true);
                if (response.Success == true || response.ErrorCode == ErrorCode.NO_INTERNET_ACCESS || calls > 20)
                {
                    break;
                }
                await Task.Delay(1500);
                calls++;
            }
            return response;
        }
    }
}
