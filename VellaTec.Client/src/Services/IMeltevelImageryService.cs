/*
 * Declares one asynchronous call that fetches a tiles archive for a longitude, latitude, map layer
 * and zoom.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public interface IMeltevelImageryService : IMeltevelApiService
    {
        Task<GetTilesArchiveResponse> GetTilesArchiveAsync(double longitude, double latitude, MapLayer layer, int zoom);
    }
}
