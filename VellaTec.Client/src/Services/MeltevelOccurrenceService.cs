/*
 * Occurrence calls that pass the user's temperature and distance units in the query string so the
 * server returns converted values. Reads are cached under keys that include those units, so an
 * offline copy is served only for the same choice of units. Update and delete first send their
 * change, then poll GetOccurrenceAsync until the server shows the change or a try limit is
 * reached; the update attaches the last details it fetched to its response.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;
using System;
using Microsoft.Extensions.Options;
using System.Net.Http;

namespace VellaTec.Client.Services
{
    public class MeltevelOccurrenceService : MeltevelApiServiceBase, IMeltevelOccurrenceService
    {
        private readonly IPreferenceService preferenceService;

        public MeltevelOccurrenceService(IOptions<VellaTecConfiguration> configuration, IConnectivityService connectivityService, IDeviceService deviceService, IPreferenceService preferenceService, IAccountTokenService accountTokenService, IStorageService storageService) : base(configuration, connectivityService, deviceService, accountTokenService, storageService)
        {
            this.preferenceService = preferenceService;
        }

        public async Task<MyOccurrencesResponse> GetMyOccurrencesAsync()
        {
            TemperatureUnit temperatureUnit = await preferenceService.GetTemperatureUnitAsync();
            DistanceUnit distanceUnit = await preferenceService.GetDistanceUnitAsync();

            // The cache key looks like "MyOccurrencesResponse-{temperature}-{distance}", so
            // switching units offline finds no copy.
            var response = await SendAsync<MyOccurrencesResponse>(HttpMethod.Get, $"occurrence/my?temperatureUnit={temperatureUnit.ToString()}&distanceUnit={distanceUnit.ToString()}", null, $"{nameof(MyOccurrencesResponse)}-{temperatureUnit}-{distanceUnit}");
            return response;
        }

        public async Task<WayOccurrenceDetails> GetOccurrenceAsync(int id, int? partitionId = null)
        {
            TemperatureUnit temperatureUnit = await preferenceService.GetTemperatureUnitAsync();
            DistanceUnit distanceUnit = await preferenceService.GetDistanceUnitAsync();

            // With a partition, both the query and the cache key include it; without one, a
            // separate key is used, so the two forms never share cached data.
            if (partitionId != null)
            {
                var response = await SendAsync<WayOccurrenceDetails>(HttpMethod.Get, $"occurrence?id={id}&partitionId={partitionId.Value}&temperatureUnit={temperatureUnit.ToString()}&distanceUnit={distanceUnit.ToString()}", null, $"{nameof(WayOccurrenceDetails)}-{id}-{partitionId}-{temperatureUnit}-{distanceUnit}");
                return response;
            }

            var wayOccurrenceDetails = await SendAsync<WayOccurrenceDetails>(HttpMethod.Get, $"occurrence?id={id}&temperatureUnit={temperatureUnit.ToString()}&distanceUnit={distanceUnit.ToString()}", null, $"{nameof(WayOccurrenceDetails)}-{id}-{temperatureUnit}-{distanceUnit}");
            return wayOccurrenceDetails;
        }

        public async Task<UpdateOccurrenceResponse> UpdateOccurrenceAsync(int occurrenceID, long occurrenceDate)
        {
            var request = new
            {
                occurrenceID,
                occurrenceDate
            };

            UpdateOccurrenceResponse updateResponse = await SendAsync<UpdateOccurrenceResponse>(HttpMethod.Put, "occurrence", request);

            if (!updateResponse.Success)
                return updateResponse;

            // The poll waits 1.5 s before each check and stops once the details succeed with the
            // update's TimeStamp or calls exceeds 20. Because calls is tested before it is
            // incremented, the limit allows 22 checks, about 33 s.
            int calls = 0;
            while (true)
            {
                await Task.Delay(1500);
                // Called without a partition, so each successful check rewrites the no-partition
                // cache entry for this id.
                WayOccurrenceDetails occurrenceResponse = await GetOccurrenceAsync(occurrenceID);
                // When the limit ends the loop, the last details are attached even if they failed
                // or still carry an older TimeStamp.
                if (calls > 20 || (occurrenceResponse.Success && occurrenceResponse.TimeStamp == updateResponse.TimeStamp))
                {
                    //necessary to update caching mechanism

                    updateResponse.OccurrenceUpdated = occurrenceResponse;
                    break;
                }
                calls++;
            }

            return updateResponse;
        }

        public async Task<DeleteOccurenceResponse> DeleteOccurrenceAsync(int occurrenceID)
        {
            DeleteOccurenceResponse deleteResponse = await SendAsync<DeleteOccurenceResponse>(HttpMethod.Delete, $"occurrence?id={occurrenceID}");
            if (!deleteResponse.Success)
                return deleteResponse;

            // Polls once a second until a lookup fails or 22 checks have run. Offline, a cached
            // copy reports success, so the loop runs to the limit.
            int calls = 0;
            while (true)
            {
                await Task.Delay(1000);
                WayOccurrenceDetails occurrenceResponse = await GetOccurrenceAsync(occurrenceID);
                if (!occurrenceResponse.Success || calls > 20)
                {
                    break;
                }
                calls++;
            }
            // Returned whether or not the poll ever saw the occurrence disappear.
            return deleteResponse;
        }
    }
}
