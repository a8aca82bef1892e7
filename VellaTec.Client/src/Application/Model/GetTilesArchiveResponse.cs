/*
 * Tile archive result: a dictionary keyed by long, each entry holding named byte arrays, created
 * empty so it starts non-null.
 */
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class GetTilesArchiveResponse : ResponseBase
    {
        public GetTilesArchiveResponse()
        {
            Tiles = new Dictionary<long, Dictionary<string, byte[]>>();
        }

        public Dictionary<long, Dictionary<string, byte[]>> Tiles { get; set; }
    }
}
