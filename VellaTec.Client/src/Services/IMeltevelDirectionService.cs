/*
 * Declares one asynchronous call that sends a compute-directions command and returns the
 * directions response.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public interface IMeltevelDirectionService : IMeltevelApiService
    {
        Task<DirectionsResponse> GetDirectionAsync(ComputeDirectionsCommand request);
    }
}
