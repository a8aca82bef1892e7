/*
 * Signs the user out by removing the account token and then the cached preferences whose keys can
 * be rebuilt from what is cached. Keys are gathered first, partly from cached way and occurrence
 * lists, and all are removed together at the end, since the lists they come from are removed too.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VellaTec.Client.Application.CommandHandlers
{
    /// <summary>
    /// Removes the session and the replies cached for the signed-out user.
    /// </summary>
    public class LogoutCommandHandler : IRequestHandler<LogoutCommand, LogoutResponse>
    {
        private readonly IAccountTokenService accountTokenService;
        private readonly IStorageService storageService;

        public LogoutCommandHandler(IAccountTokenService accountTokenService, IStorageService storageService)
        {
            this.accountTokenService = accountTokenService;
            this.storageService = storageService;
        }

        public async Task<LogoutResponse> Handle(LogoutCommand request, CancellationToken cancellationToken)
        {
            await accountTokenService.RemoveAccountTokenAsync();

            // Replies cached per way or occurrence are found through the cached lists; the
            // occurrence list is cached once per pair of units.
            var keys = new List<string>() { nameof(ListFriendsResponse), nameof(MyWaysResponse), nameof(WeatherPlace) };
            // A missing way list becomes an empty one, adding no WayDetails keys.
            var ways = await storageService.GetPreferenceAsync<MyWaysResponse>(nameof(MyWaysResponse)) ?? new MyWaysResponse();
            keys.AddRange(ways.Select(w => $"{nameof(WayDetails)}-{w.WayID}"));
            var occurrences = new List<WayOccurrenceSummary>();
            // Enum.GetValues lists aliases as well, so with 2 temperature and 4 distance entries
            // there are 8 pairs; Kilometers and Km print the same name as Kilometer, so some keys
            // and reads repeat.
            foreach (TemperatureUnit temperatureUnit in Enum.GetValues(typeof(TemperatureUnit)))
            {
                foreach (DistanceUnit distanceUnit in Enum.GetValues(typeof(DistanceUnit)))
                {
                    keys.Add($"{nameof(MyOccurrencesResponse)}-{temperatureUnit}-{distanceUnit}");
                    // keys.Last() is the key just added, so each pair's cached occurrence list is
                    // read and merged; a missing list adds nothing.
                    occurrences.AddRange(await storageService.GetPreferenceAsync<MyOccurrencesResponse>(keys.Last()) ?? new MyOccurrencesResponse());
                }
            }
            // Each occurrence adds its way's details key with and without partition, plus its
            // details key with and without partition for each of the 8 pairs: 2 + 16 = 18 keys.
            foreach (var occurrence in occurrences)
            {
                keys.Add($"{nameof(WayDetails)}-{occurrence.WayID}");
                keys.Add($"{nameof(WayDetails)}-{occurrence.WayID}-{occurrence.PartitionID}");
                foreach (TemperatureUnit temperatureUnit in Enum.GetValues(typeof(TemperatureUnit)))
                {
                    foreach (DistanceUnit distanceUnit in Enum.GetValues(typeof(DistanceUnit)))
                    {
                        keys.Add($"{nameof(WayOccurrenceDetails)}-{occurrence.OccurrenceID}-{occurrence.PartitionID}-{temperatureUnit}-{distanceUnit}");
                        keys.Add($"{nameof(WayOccurrenceDetails)}-{occurrence.OccurrenceID}-{temperatureUnit}-{distanceUnit}");
                    }
                }
            }
            // Runs only after every list has been read, since removing MyWaysResponse or an
            // occurrence list earlier would lose the keys derived from it.
            keys.ForEach(storageService.RemovePreference);

            return new LogoutResponse();
        }
    }
}
