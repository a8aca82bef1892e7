// Replaces the backend's Google polyline encoder (1e5 precision) and its distance helpers
using System.Text;
using VellaTec.Client.Application.Model;

namespace VellaTecApi.Services
{
    public static class Polyline
    {
        public static string Encode(IEnumerable<GeoCoordinate> points)
        {
            var sb = new StringBuilder();
            long lastLat = 0, lastLng = 0;
            foreach (var p in points)
            {
                long lat = (long)Math.Round(p.Latitude * 1e5), lng = (long)Math.Round(p.Longitude * 1e5);
                Write(sb, lat - lastLat);
                Write(sb, lng - lastLng);
                lastLat = lat;
                lastLng = lng;
            }
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, long value)
        {
            value = value < 0 ? ~(value << 1) : value << 1;
            while (value >= 0x20)
            {
                sb.Append((char)((0x20 | (value & 0x1f)) + 63));
                value >>= 5;
            }
            sb.Append((char)(value + 63));
        }

        // The client's GeoCoordinate.Distance gives NaN for equal points; that is 0 here.
        public static double Distance(GeoCoordinate a, GeoCoordinate b)
        {
            var d = a.Distance(b);
            return double.IsNaN(d) ? 0 : d;
        }

        public static double Length(IList<GeoCoordinate> points)
        {
            double total = 0;
            for (int i = 1; i < points.Count; i++)
                total += Distance(points[i - 1], points[i]);
            return total;
        }
    }
}
