/*
 * Asynchronously requests weather for a place, given its ID and country code.
 */
using VellaTec.Client.Application.Model;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public interface IMeltevelWeatherService : IMeltevelApiService
    {
        Task<WeatherPlace> RequestWeatherAsync(int placeID, string countryCode);
    }
}
