/*
 * Builds the address of each radar tile from the API address in the app configuration, the layer,
 * the quarter-hour offset and the dark flag. GetTileUrl overrides the base class's hook with the
 * tile's x, y and zoom.
 */
using VellaTec.AndroidApp.Controls.Radar;
using VellaTec.Client;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Controls
{
    /// <summary>
    /// Radar tiles of one layer, offset (0..24) quarters of an hour from now, from the API.
    /// </summary>
    public class MeltevelRadarTileProvider : RadarTileProviderBase
    {
        private readonly string baseUrl;
        private readonly int offset;
        private readonly bool dark;

        public MeltevelRadarTileProvider(MapLayer layer, int offset, bool dark) : base(layer)
        {
            // Trailing slashes are trimmed so that the fixed "/api/v2/..." path joins without a
            // doubled slash. The configuration is read once, at construction.
            baseUrl = VellaTecApplication.Current.GetConfiguration().ApiUrl.TrimEnd('/');
            this.offset = offset;
            this.dark = dark;
        }

        protected override string GetTileUrl(int x, int y, int zoom)
        {
            // dark is written as lowercase true or false rather than C#'s True or False. For
            // example, offset 4 and tile (10, 20) at zoom 6 end in
            // "&offset=4&dark=false&x=10&y=20&zoom=6".
            return $"{baseUrl}/api/v2/imagery/tile?layer={layer}&offset={offset}&dark={(dark ? "true" : "false")}&x={x}&y={y}&zoom={zoom}";
        }
    }
}
