/*
 * Declares one asynchronous lookup of a place for a longitude and latitude.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public interface IMeltevelPlaceService : IMeltevelApiService
    {
        Task<GetPlaceResponse> GetPlaceAsync(double longitude, double latitude);
    }
}
