/*
 * Gets the device position, trying the cached last known location first and then a fresh location
 * request. Every failure becomes an error code on the response rather than an exception.
 */
using System;
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;
using Xamarin.Essentials;

namespace VellaTec.Client.Services
{
    public class XamarinEssentialsLocalizationService : ILocalizationService
    {
        public async Task<GetPositionResponse> GetPositionAsync()
        {
            // Success and ErrorCode are set only on failure paths. A found position leaves them at
            // whatever GetPositionResponse sets by default.
            GetPositionResponse response = new GetPositionResponse();
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    location = await Geolocation.GetLocationAsync();
                }
                // When both calls return null, the failure is reported as missing permission.
                if (location != null)
                {
                    response.Position = new GeoCoordinate() { Latitude = location.Latitude, Longitude = location.Longitude };
                }
                else
                {
                    response.Success = false;
                    response.ErrorCode = ErrorCode.LOCATION_NO_PERMISSION;
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // The platform has no geolocation support.
                response.Success = false;
                response.ErrorCode = ErrorCode.LOCATION_NOT_SUPPROTED;
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Location services that are switched off are reported the same way as missing
                // permission.
                response.Success = false;
                response.ErrorCode = ErrorCode.LOCATION_NO_PERMISSION;
            }
            catch(PermissionException pEx)
            {
                response.Success = false;
                response.ErrorCode = ErrorCode.LOCATION_NO_PERMISSION;
            }
            catch (Exception ex)
            {
                // Any other exception is reported as not supported.
                response.Success = false;
                response.ErrorCode = ErrorCode.LOCATION_NOT_SUPPROTED;
                // Unable to get location
            }
            return response;
        }
    }
}
