/*
 * Asynchronously initializes preferences and reads the configured temperature unit and distance
 * unit.
 */
using VellaTec.Client.Application.Model;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public interface IPreferenceService : IService
    {
        Task InitializePreferenceAsync();

        Task<TemperatureUnit> GetTemperatureUnitAsync();

        Task<DistanceUnit> GetDistanceUnitAsync();
    }
}
