/*
 * Serves tiles only from a prebuilt dictionary keyed "x-y-zoom", wrapping each byte array once as
 * a 256 by 256 tile. Any missing key returns null, meaning no tile; x 3, y 5, zoom 7 looks up
 * "3-5-7".
 */
using Android.Gms.Maps.Model;
using Java.Lang;
using System.Collections.Generic;
using System.Linq;

namespace VellaTec.AndroidApp.Controls
{
	/// <summary>
	/// Used when mixing zoomed (different zooms) tiles
	/// </summary>
	public class SmoothRadarTileProvider : Object, ITileProvider
	{
		protected int offset;

		public Dictionary<string, Tile> Tiles { get; }

		public SmoothRadarTileProvider(Dictionary<string, byte[]> tiles)
		{
			Tiles = tiles.ToDictionary(t => t.Key, t => new Tile(256, 256, t.Value));
		}

		public Tile GetTile(int x, int y, int zoom)
		{
			var key = $"{x}-{y}-{zoom}";
			if (Tiles.ContainsKey(key)) return Tiles[key];

			return null;
		}
	}
}
