/*
 * Wraps the way endpoints of the API: reading one way, the user's ways and nearby public ways,
 * creating direction or walking ways, updating, sharing, deleting and unfollowing. Every request
 * goes through the base class SendAsync with the access token, and only GetWayAsync and
 * GetMyWaysAsync pass a cache key. After the server accepts an update or a share, the method polls
 * GetWayAsync until the fetched way has the same TimeStamp as the update response, then attaches
 * it to that response as WayUpdated.
 */
using VellaTec.Client.Application.Model;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public class MeltevelWayService : MeltevelApiServiceBase, IMeltevelWayService
    {
        public MeltevelWayService(
            IOptions<VellaTecConfiguration> configuration,
            IConnectivityService connectivityService, 
            IDeviceService deviceService,
            IAccountTokenService accountTokenService,
            IStorageService storageService)
            : base(configuration, connectivityService, deviceService, accountTokenService, storageService)
        {

        }

        /// <summary>
        /// A partition goes into the cache key, so partitions of the same way do not share one
        /// cache entry.
        /// </summary>
        public async Task<WayDetails> GetWayAsync(int wayID, int? partitionId = null)
        {
            var route = $"way?id={wayID}";
            var cacheKey = $"{nameof(WayDetails)}-{wayID}";
            if (partitionId.HasValue)
            {
                // For wayID 12 and partitionId 3 the route becomes "way?id=12&partitionId=3".
                route += $"&partitionId={partitionId.Value}";
                cacheKey += $"-{partitionId.Value}";
            }
            // Passing a cache key lets the base class store or reuse this response under
            // "WayDetails-{id}" or "WayDetails-{id}-{partitionId}".
            var response = await this.SendAsync<WayDetails>(HttpMethod.Get, route, null, cacheKey, withAccessToken: true);
            return response;
        }

        public async Task<MyWaysResponse> GetMyWaysAsync()
        {
            // The type name is the whole cache key, so every call uses the same entry.
            var response = await this.SendAsync<MyWaysResponse>(HttpMethod.Get, "way/my", null, nameof(MyWaysResponse), withAccessToken: true);
            return response;
        }

        public async Task<GetPublicWaysResponse> GetPublicWaysAsync(WayMode wayMode, WayVisibility wayVisibility, GeoCoordinate location, double radiusInMeter)
        {
            // Coordinates and radiusInMeter are forced to dot-decimal.
            var response = await this.SendAsync<GetPublicWaysResponse>(HttpMethod.Get, "way/public" + string.Format("?mode={0}&visibility={1}&longitude={2}", wayMode, wayVisibility, location.Longitude.ToString().Replace(",", ".")) + string.Format("&latitude={0}&radiusInMeter={1}", location.Latitude.ToString().Replace(",", "."), radiusInMeter.ToString().Replace(",", ".")), null, withAccessToken: true);
            return response;
        }

        public async Task<CreateWayResponse> CreateDirectionAsync(string name, string description, GeoCoordinate startLocation, List<DirectionStep> steps, string encodedPoints, double totalDistance, string cronExpression, bool isRecurrent, int duration, WayMode wayMode, WayVisibility wayVisibility, int departureDistancePrivacy, int arrivalDistancePrivacy)
        {
            // The anonymous object is the request body, and each field is sent under its parameter
            // name except wayVisibility, which is sent as visibility.
            var response = await this.SendAsync<CreateWayResponse>(HttpMethod.Post, "way/direction", new { name, description, startLocation, steps, encodedPoints, totalDistance, cronExpression, isRecurrent, duration, wayMode, visibility = wayVisibility, departureDistancePrivacy, arrivalDistancePrivacy }, null,  withAccessToken: true);
            return response;
        }

        public async Task<CreateWayResponse> CreateWalkingAsync(string name, string description, List<GeoCoordinate> points, string cronExpression, bool isRecurrent, int duration, WayMode wayMode)
        {
            // Walking ways have no visibility parameter and are always created private.
            var response = await this.SendAsync<CreateWayResponse>(HttpMethod.Post, "way/walking", new { name, description, points, cronExpression, isRecurrent, duration, wayMode, visibility = WayVisibility.Private }, null, withAccessToken: true);
            return response;
        }

        public async Task<UpdateWayResponse> UpdateWayInfosAsync(int wayID, string name, string description, string cronExpression, int? duration, WayVisibility? wayVisibility, int departureDistancePrivacy, int arrivalDistancePrivacy, bool? isActive)
        {
            // duration, wayVisibility and isActive are nullable and go into the body as given,
            // null values included.
            var response = await this.SendAsync<UpdateWayResponse>(HttpMethod.Put, "way", new { wayID, name, description, cronExpression, duration, visibility = wayVisibility, departureDistancePrivacy, arrivalDistancePrivacy, isActive }, null, withAccessToken: true);
            // When the update fails, no polling happens and WayUpdated stays unset.
            if (!response.Success)
            {
                return response;
            }
            // The method waits 1.5 s before each read and stops when the TimeStamps match or once
            // calls is past 20. That gives at most 22 reads, about 33 s. On a timeout WayUpdated
            // still gets the last read way, whose TimeStamp may differ from the update's.
            int calls = 0;
            while (true)
            {
                await Task.Delay(1500);
                // No partition is passed, so this read uses the cache key "WayDetails-{wayID}".
                // Whether it returns a cached copy or a fresh one is decided in the base class.
                var w = await this.GetWayAsync(wayID);
                if (calls > 20 || w.Success == true && w.TimeStamp == response.TimeStamp)
                {
                    response.WayUpdated = w;
                    break;
                }
                calls++;
            }
            return response;
        }

        public async Task<UpdateWayResponse> ShareWayAsync(int wayID, List<int> memberRelationshipIds)
        {
            // Uses the same PUT "way" route as UpdateWayInfosAsync, with only wayID and
            // memberRelationshipIds in the body. It then polls for the matching TimeStamp in the
            // same way.
            var response = await this.SendAsync<UpdateWayResponse>(HttpMethod.Put, "way", new { wayID, memberRelationshipIds }, null, withAccessToken: true);
            if (!response.Success)
            {
                return response;
            }
            int calls = 0;
            while (true)
            {
                await Task.Delay(1500);
                var w = await this.GetWayAsync(wayID);
                if (calls > 20 || w.Success == true && w.TimeStamp == response.TimeStamp)
                {
                    response.WayUpdated = w;
                    break;
                }
                calls++;
            }
            return response;
        }

        public async Task<DeleteWayReponse> DeleteWayAsync(int wayID)
        {
            var response = await this.SendAsync<DeleteWayReponse>(HttpMethod.Delete, $"way?id={wayID}", null, null, withAccessToken: true);
            return response;
        }

        public async Task<UnfollowWayResponse> UnfollowWayAsync(int wayID)
        {
            var response = await this.SendAsync<UnfollowWayResponse>(HttpMethod.Post, "way/unfollow", new { wayID }, null, withAccessToken: true);
            // A fixed 1.5 s pause follows every unfollow, whatever the result, before the response
            // is returned.
            await Task.Delay(1500);
            return response;
        }
    }
}
