/*
 * MediatR request for a tile archive around a position, for one MapLayer at one integer zoom
 * level, answered with GetTilesArchiveResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetTilesArchiveCommand : IRequest<GetTilesArchiveResponse>
    {
        public GetTilesArchiveCommand(GeoCoordinate position, MapLayer layer, int zoom)
        {
            Position = position;
            Layer = layer;
            Zoom = zoom;
        }

        public GeoCoordinate Position { get; }
        public MapLayer Layer { get; }
        public int Zoom { get; }
    }
}
