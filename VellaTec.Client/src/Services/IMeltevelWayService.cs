/*
 * Declares asynchronous way operations on top of the Meltevel API service contract: reading one
 * way, the caller's ways and public ways near a point, creating direction or walking ways,
 * updating, sharing, deleting and unfollowing. Each call returns its own response type.
 */
using VellaTec.Client.Application.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public interface IMeltevelWayService : IMeltevelApiService
    {
        /// <summary>
        /// partitionId is optional and is null when omitted.
        /// </summary>
        Task<WayDetails> GetWayAsync(int wayID, int? partitionId = null);

        Task<MyWaysResponse> GetMyWaysAsync();

        /// <summary>
        /// The search area is a circle around location, with radiusInMeter as its radius in meters.
        /// </summary>
        Task<GetPublicWaysResponse> GetPublicWaysAsync(WayMode wayMode, WayVisibility wayVisibility, GeoCoordinate location, double radiusInMeter);

        Task<CreateWayResponse> CreateDirectionAsync(
            string name,
            string description,
            GeoCoordinate startLocation,
            List<DirectionStep> steps,
            string encodedPoints,
            double totalDistance,
            string cronExpression,
            bool isRecurrent,
            int duration,
            WayMode wayMode,
            WayVisibility wayVisibility,
            int departureDistancePrivacy,
            int arrivalDistancePrivacy);

        Task<CreateWayResponse> CreateWalkingAsync(string name, string description, List<GeoCoordinate> points, string cronExpression, bool isRecurrent, int duration, WayMode wayMode);

        /// <summary>
        /// duration, wayVisibility and isActive are nullable, while the two privacy distances must
        /// always be given.
        /// </summary>
        Task<UpdateWayResponse> UpdateWayInfosAsync(int wayID, string name, string description, string cronExpression, int? duration, WayVisibility? wayVisibility, int departureDistancePrivacy, int arrivalDistancePrivacy, bool? isActive);

        Task<UpdateWayResponse> ShareWayAsync(int wayID, List<int> memberRelationshipIds);

        Task<DeleteWayReponse> DeleteWayAsync(int wayID);
        
        Task<UnfollowWayResponse> UnfollowWayAsync(int wayID);
    }
}
