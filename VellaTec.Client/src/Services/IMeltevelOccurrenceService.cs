/*
 * Declares occurrence calls: listing the caller's own occurrences, fetching one by id with an
 * optional partition, updating one's date given as a long, and deleting one by id.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public interface IMeltevelOccurrenceService : IMeltevelApiService
    {
        Task<MyOccurrencesResponse> GetMyOccurrencesAsync();

        Task<WayOccurrenceDetails> GetOccurrenceAsync(int id, int? partitionId = null);

        Task<UpdateOccurrenceResponse> UpdateOccurrenceAsync(int occurrenceID, long occurrenceDate);

        Task<DeleteOccurenceResponse> DeleteOccurrenceAsync(int occurrenceID);
    }
}
