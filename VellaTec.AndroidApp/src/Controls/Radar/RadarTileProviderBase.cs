/*
 * Fetches map tiles over HTTP for a map layer, with subclasses supplying only the URL through
 * GetTileUrl. GetTile blocks on the async download and wraps the bytes as a 256 by 256 tile,
 * returning null when the download fails.
 */
using Android.Gms.Maps.Model;
using VellaTec.AndroidApp.Services;
using VellaTec.Client.Application.Model;
using Java.Lang;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace VellaTec.AndroidApp.Controls.Radar
{
	public abstract class RadarTileProviderBase : Object, ITileProvider
	{
		protected readonly HttpClient httpClient;
		protected readonly MapLayer layer;

		protected abstract string GetTileUrl(int x, int y, int zoom);

		public RadarTileProviderBase(MapLayer layer)
		{
			this.layer = layer;

			var handler = new MeltevelClientHandler { AutomaticDecompression = DecompressionMethods.GZip };

			httpClient = new HttpClient(handler);
			// Asks for gzip responses, which the handler is set to decompress automatically.
			httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
		}

		public Tile GetTile(int x, int y, int zoom)
		{
			if (httpClient == null) return null;

			// Result blocks the calling thread until the download completes or fails.
			var image = GetImage(x, y, zoom).Result;
			if (image != null) return new Tile(256, 256, image);

			return null;
		}

		private async Task<byte[]> GetImage(int x, int y, int zoom)
		{
			var url = GetTileUrl(x, y, zoom);

			try
			{
				return await httpClient.GetByteArrayAsync(url);
			}
			catch
			{
				// Any failure yields null, which GetTile passes on as no tile.
				return null;
			}
		}
	}
}
