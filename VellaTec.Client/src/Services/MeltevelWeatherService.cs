/*
 * Requests weather for a place through the base class and adds the temperature and distance units
 * read from IPreferenceService to the query.
 */
using VellaTec.Client.Application.Model;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public class MeltevelWeatherService : MeltevelApiServiceBase, IMeltevelWeatherService
    {
        private readonly IPreferenceService preferenceService;
        public MeltevelWeatherService(IOptions<VellaTecConfiguration> configuration, IConnectivityService connectivityService, IDeviceService deviceService, IAccountTokenService accountTokenService, IPreferenceService preferenceService, IStorageService storageService)
           : base(configuration, connectivityService, deviceService, accountTokenService, storageService)
        {
            this.preferenceService = preferenceService;
        }
        public async Task<WeatherPlace> RequestWeatherAsync(int placeID, string countryCode)
        {
            // When no unit is stored, each of these reads first stores a default based on the
            // region, because PreferenceService writes one in that case.
            var temperatureUnit = await preferenceService.GetTemperatureUnitAsync();
            var distanceUnit = await preferenceService.GetDistanceUnitAsync();
            // The enums go into the query by name, for example "Celsius". The cache key is the
            // type name alone, so requests for different places share one cache entry.
            var response = await this.SendAsync<WeatherPlace>(HttpMethod.Get, $"weather?placeID={placeID}&countryCode={countryCode}&temperatureUnit={temperatureUnit.ToString()}&distanceUnit={distanceUnit.ToString()}", null, nameof(WeatherPlace), withAccessToken: true);
            return response;
        }
    }
}
