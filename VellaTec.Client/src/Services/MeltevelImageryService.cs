/*
 * Downloads a zip of map tiles for a position, layer and zoom from the v2 API and unpacks it into
 * tile images grouped by a numeric time key. Each entry's first folder name is its group key, and
 * its file name up to the first dot is its tile key. Only groups whose time lies after now are
 * kept, sorted ascending. A failed download returns the response unfilled.
 */
using VellaTec.Client.Application.Model;
using Microsoft.Extensions.Options;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.IO;

namespace VellaTec.Client.Services
{
    public class MeltevelImageryService : MeltevelApiServiceBase, IMeltevelImageryService
    {
        /// <summary>
        /// The base constructor reads this, so imagery requests resolve under /api/v2/.
        /// </summary>
        protected override string Version => "v2";

        public MeltevelImageryService(IOptions<VellaTecConfiguration> configuration, IConnectivityService connectivityService, IDeviceService deviceService, IAccountTokenService accountTokenService, IStorageService storageService) : base(configuration, connectivityService, deviceService, accountTokenService, storageService)
        {
        }

        public async Task<GetTilesArchiveResponse> GetTilesArchiveAsync(double longitude, double latitude, MapLayer layer, int zoom)
        {
            var response = new GetTilesArchiveResponse();

            // The layer is printed by its enum name, and the coordinates use a dot as decimal
            // separator whatever the culture.
            var result = await GetByteArrayAsync($"imagery/?layer={layer}&longitude={CleanPositionParameter(longitude)}&latitude={CleanPositionParameter(latitude)}&zoom={zoom}");
            if(result == null)
            {
                // Being offline, an error status and a transport failure all end here with the
                // response as newly constructed.
                return response;
            }

            using (MemoryStream zipToOpen = new MemoryStream(result))
            using (ZipArchive archive = new ZipArchive(zipToOpen))
            {
                foreach (var zipEntry in archive.Entries)
                {
                    // The first path segment must parse as a long; for example "1000/a.png" gives
                    // group 1000, and a non-numeric segment throws FormatException out of this
                    // method.
                    var date = long.Parse(zipEntry.FullName.Split('/')[0]);

                    using (var readStream = zipEntry.Open())
                    {
                        byte[] imageBytes;
                        using (MemoryStream ms = new MemoryStream())
                        {
                            readStream.CopyTo(ms);
                            imageBytes = ms.ToArray();
                        }

                        if (response.Tiles.ContainsKey(date))
                        {
                            // The tile key is the name up to the first dot, so "a.b.png" becomes
                            // "a"; Dictionary.Add throws ArgumentException if a key repeats within
                            // one group.
                            response.Tiles[date].Add(zipEntry.Name.Split('.')[0], imageBytes);
                        }
                        else
                        {
                            response.Tiles.Add(date, new Dictionary<string, byte[]>()
                            {
                                { zipEntry.Name.Split('.')[0], imageBytes }
                            });
                        }
                    }
                }      
                
                // Keys are read as Unix milliseconds and compared with the current local time, so
                // groups at or before now are dropped and the rest are rebuilt in ascending key
                // order.
                response.Tiles = response.Tiles.Where(kv => DateTimeOffset.FromUnixTimeMilliseconds(kv.Key).LocalDateTime > DateTimeOffset.Now.LocalDateTime)
                                   .OrderBy(kv => kv.Key)
                                   .ToDictionary(kv => kv.Key, kv => kv.Value);
            }
            
            return response;
        }
    }
}
