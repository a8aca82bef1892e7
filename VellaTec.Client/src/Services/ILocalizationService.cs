/*
 * Contract for asynchronously obtaining a position as a GetPositionResponse.
 */
using VellaTec.Client.Application.Model;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public interface ILocalizationService : IService
    {
        Task<GetPositionResponse> GetPositionAsync();
    }
}
