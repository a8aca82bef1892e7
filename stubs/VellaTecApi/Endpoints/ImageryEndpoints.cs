// Replaces the backend's radar imagery (v2): zips of tiles for the coming quarters and single tiles, drawn from the synthetic weather
using System.IO.Compression;
using VellaTec.Client.Application.Model;
using VellaTecApi.Services;

namespace VellaTecApi.Endpoints
{
    public static class ImageryEndpoints
    {
        private const int TileSize = 256, Block = 16;

        public static void MapImagery(this WebApplication app)
        {
            // Entries "<unix-ms>/<x>-<y>-<zoom>.png": the tile under the point and its neighbours,
            // for each coming quarter up to 6 hours. The client opens the bytes unchecked, so
            // the answer is always a zip.
            app.MapGet("/api/v2/imagery", (HttpContext context) =>
            {
                var bytes = new MemoryStream();
                using (var zip = new ZipArchive(bytes, ZipArchiveMode.Create, true))
                {
                    if (Enum.TryParse(context.Request.Query["layer"].ToString(), true, out MapLayer layer) && Reply.Int(context, "zoom") is int zoom && zoom >= 0 && zoom <= 22)
                    {
                        int n = 1 << zoom;
                        double lat = Reply.Number(context, "latitude"), lon = Reply.Number(context, "longitude");
                        int x = (int)Math.Floor((lon + 180) / 360 * n);
                        int y = (int)Math.Floor((1 - Math.Log(Math.Tan(lat * Math.PI / 180) + 1 / Math.Cos(lat * Math.PI / 180)) / Math.PI) / 2 * n);
                        var tiles = (from dx in new[] { -1, 0, 1 } from dy in new[] { -1, 0, 1 }
                                     where y + dy >= 0 && y + dy < n
                                     select (X: ((x + dx) % n + n) % n, Y: y + dy)).Distinct().ToList();
                        for (int i = 1; i <= 24; i++)
                        {
                            var date = PlaceEndpoints.Quarter(i);
                            foreach (var tile in tiles)
                            {
                                using var entry = zip.CreateEntry($"{date.ToUnixTimeMilliseconds()}/{tile.X}-{tile.Y}-{zoom}.png", CompressionLevel.NoCompression).Open();
                                entry.Write(Tile(layer, tile.X, tile.Y, zoom, date, false));
                            }
                        }
                    }
                }
                return Results.File(bytes.ToArray(), "application/zip");
            });

            // The radar tile provider's URL: offset 0..24 quarters from now, no token.
            app.MapGet("/api/v2/imagery/tile", (HttpContext context) =>
            {
                if (!Enum.TryParse(context.Request.Query["layer"].ToString(), true, out MapLayer layer) || Reply.Int(context, "offset") is not int offset || offset < 0 || offset > 24
                    || Reply.Int(context, "x") is not int x || Reply.Int(context, "y") is not int y || Reply.Int(context, "zoom") is not int zoom || zoom < 0 || zoom > 22)
                    return Results.BadRequest();
                bool.TryParse(context.Request.Query["dark"], out bool dark);
                return Results.File(Tile(layer, x, y, zoom, PlaceEndpoints.Quarter(offset), dark), "image/png");
            });
        }

        // One colour per 16-pixel block, from the weather at the block's centre.
        private static byte[] Tile(MapLayer layer, int x, int y, int zoom, DateTimeOffset date, bool dark)
        {
            var rgba = new byte[TileSize * TileSize * 4];
            double n = 1 << zoom;
            for (int by = 0; by < TileSize; by += Block)
            {
                double lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * (y + (by + Block / 2d) / TileSize) / n))) * 180 / Math.PI;
                for (int bx = 0; bx < TileSize; bx += Block)
                {
                    double lon = (x + (bx + Block / 2d) / TileSize) / n * 360 - 180;
                    var colour = Colour(layer, WeatherModel.Sample(lat, lon, date), dark);
                    for (int py = by; py < by + Block; py++)
                        for (int px = bx; px < bx + Block; px++)
                            colour.CopyTo(rgba, (py * TileSize + px) * 4);
                }
            }
            return Png.Encode(TileSize, TileSize, rgba);
        }

        // Radar: precipitation in mm/h on a blue-green-yellow-red scale; Rain: its probability;
        // Cloud: cloud cover, lighter on a dark map. Transparent below the lowest step.
        private static byte[] Colour(MapLayer layer, WeatherModel.Values s, bool dark)
        {
            byte alpha = (byte)(dark ? 200 : 160);
            switch (layer)
            {
                case MapLayer.Rain:
                    return s.PrecipitationProb < 20 ? new byte[4] : new byte[] { 30, 100, 230, (byte)(s.PrecipitationProb * alpha / 100) };
                case MapLayer.Cloud:
                    byte grey = (byte)(dark ? 210 : 110);
                    return s.Clouds < 20 ? new byte[4] : new byte[] { grey, grey, grey, (byte)(s.Clouds * alpha / 100) };
                default:
                    var mm = s.Rain + s.Snow;
                    if (mm < 0.1) return new byte[4];
                    if (mm < 1) return new byte[] { 120, 190, 255, alpha };
                    if (mm < 3) return new byte[] { 40, 110, 240, alpha };
                    if (mm < 5) return new byte[] { 40, 200, 80, alpha };
                    if (mm < 7.5) return new byte[] { 250, 220, 40, alpha };
                    return new byte[] { 230, 40, 40, alpha };
            }
        }
    }
}
