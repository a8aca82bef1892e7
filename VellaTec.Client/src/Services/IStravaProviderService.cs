/*
 * Asynchronous Strava queries on top of the Meltevel API service contract: athlete, activities,
 * routes, starred segments, segment exploration and single-segment lookup.
 */
using VellaTec.Client.Application.Model;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public interface IStravaProviderService : IMeltevelApiService
    {
        Task<GetStravaAthleteResponse> GetAthleteAsync();

        Task<ListStravaActivitiesResponse> ListActivitiesAsync();

        Task<ListStravaRoutesResponse> ListRoutesAsync();

        Task<ListStravaStarSegmentsResponse> ListStarSegmentsAsync();

        /// <summary>
        /// Exploration is narrowed by a way mode and a bounding area.
        /// </summary>
        Task<ExploreStravaSegmentsResponse> ExploreSegmentsAsync(WayMode mode, Bounds bounds);

        Task<GetStravaSegmentResponse> GetSegmentAsync(long id);
    }
}
