using System.IO;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Java.Lang;

namespace VellaTec.AndroidApp.Controls
{
    /// <summary>
    /// Serves the zooms above the source's highest one by enlarging the matching part of the
    /// parent tile at that zoom.
    /// </summary>
    public class OverZoomTileProvider : Object, ITileProvider
    {
        private const int maxSourceZoom = 7;
        private const int tileSize = 256;
        private readonly ITileProvider source;

        public OverZoomTileProvider(ITileProvider source)
        {
            this.source = source;
        }

        public Tile GetTile(int x, int y, int zoom)
        {
            if (zoom <= maxSourceZoom)
                return source.GetTile(x, y, zoom);

            // E.g. zoom 9 over 7: each parent tile splits into 4 x 4 parts.
            var scale = 1 << (zoom - maxSourceZoom);
            var parent = source.GetTile(x / scale, y / scale, maxSourceZoom);
            if (parent == null)
                return null;

            var bitmap = BitmapFactory.DecodeByteArray(parent.Data, 0, parent.Data.Length);
            var size = bitmap.Width / scale;
            var part = Bitmap.CreateBitmap(bitmap, x % scale * size, y % scale * size, size, size, null, false);
            using var stream = new MemoryStream();
            Bitmap.CreateScaledBitmap(part, tileSize, tileSize, true).Compress(Bitmap.CompressFormat.Png, 100, stream);
            return new Tile(tileSize, tileSize, stream.ToArray());
        }
    }
}
