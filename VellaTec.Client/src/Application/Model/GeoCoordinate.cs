/*
 * Geographic value types: Bounds pairs two corners, Distance holds a metric and an imperial value,
 * and GeoCoordinate is a latitude/longitude pair in degrees with the math built on it.
 * GeoCoordinate measures great-circle distance in meters, decodes an encoded polyline string into
 * a list of points, projects a point a given number of meters along a Bearing, and formats itself
 * as "lat,lng". The distance and projection methods both use a 6371 km earth radius and convert
 * degrees to radians with their own local lambdas.
 */
using System;
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class Bounds
    {
        public Bounds(GeoCoordinate southwest, GeoCoordinate northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public GeoCoordinate Southwest { get; }
        public GeoCoordinate Northeast { get; }
    }

    public class Distance
    {
        public double MetricValue { get; set; }
        public double ImperialValue { get; set; }
    }

    public class GeoCoordinate
    {
        public GeoCoordinate()
        { }

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// Retourne la distance entre 2 coordonnées en utilisant l'algorithme des gros cercles
        /// </summary>
        /// <param name="coord"></param>
        /// <returns>La distnace en mètres</returns>
        public double Distance(GeoCoordinate coord)
        {
            // The radius is in kilometers and the result is multiplied by 1000 to give meters.
            // Example: two points on the equator one degree of longitude apart give an angle of
            // about 0.017453 rad, so 6371 × 0.017453 ≈ 111.19 km, returned as about 111195 m.
            double earthRadius = 6371d;
            var toRadians = new Func<double, double>(
                (deg) =>
                {
                    return deg * Math.PI / 180;
                });

            var sinLat1 = Math.Sin(toRadians(Latitude));
            var sinLat2 = Math.Sin(toRadians(coord.Latitude));
            var cosLat1 = Math.Cos(toRadians(Latitude));
            var cosLat2 = Math.Cos(toRadians(coord.Latitude));
            var cosDeltaLongitude = Math.Cos(toRadians(Longitude) - toRadians(coord.Longitude));

            // For points that are equal or very close, rounding can push the argument just past 1,
            // where Acos returns NaN, so it is kept within -1..1.
            var val = Math.Acos(Math.Max(-1, Math.Min(1, sinLat1 * sinLat2 + cosLat1 * cosLat2 * cosDeltaLongitude)));

            return 1000 * earthRadius * val;
        }

        /// <summary>
        /// Decodes the encoded polyline format, where each point is two zigzag-encoded deltas
        /// scaled by 100000 and added to running totals, so every point depends on all earlier
        /// ones. Null or empty input gives an empty list, and any exception inside the loop also
        /// gives an empty list rather than the points decoded so far.
        /// </summary>
        public static List<GeoCoordinate> DecodePoints(string encodedPoints)
        {
            if (string.IsNullOrEmpty(encodedPoints))
            {
                return new List<GeoCoordinate>();
            }

            var geocoords = new List<GeoCoordinate>();
            char[] polylineChars = encodedPoints.ToCharArray();
            int index = 0;

            int currentLat = 0;
            int currentLng = 0;
            int next5bits;
            int sum;
            int shifter;

            try {
                while (index < polylineChars.Length)
                {
                    // calculate next latitude
                    sum = 0;
                    shifter = 0;
                    do
                    {
                        // Each character minus 63 yields six bits. The low five are payload placed
                        // at increasing five-bit offsets, and a value of 32 or more means another
                        // chunk follows. Example: 'A' is 65, giving 2, which ends the number.
                        next5bits = (int)polylineChars[index++] - 63;
                        sum |= (next5bits & 31) << shifter;
                        shifter += 5;
                    } while (next5bits >= 32 && index < polylineChars.Length);

                    // If the latitude used up the last character, no longitude can be read, so the
                    // loop stops without adding this point.
                    if (index >= polylineChars.Length)
                        break;

                    // Zigzag decoding, where an odd sum is negative: sum 2 gives +1 and sum 1
                    // gives ~0 = -1, a delta of ±0.00001 degrees after scaling.
                    currentLat += (sum & 1) == 1 ? ~(sum >> 1) : (sum >> 1);

                    //calculate next longitude
                    sum = 0;
                    shifter = 0;
                    do
                    {
                        next5bits = (int)polylineChars[index++] - 63;
                        sum |= (next5bits & 31) << shifter;
                        shifter += 5;
                    } while (next5bits >= 32 && index < polylineChars.Length);

                    // A longitude whose continuation bit is still set at the end of input is
                    // incomplete, so its point is dropped.
                    if (index >= polylineChars.Length && next5bits >= 32)
                        break;

                    currentLng += (sum & 1) == 1 ? ~(sum >> 1) : (sum >> 1);

                    var geocoord = new GeoCoordinate();
                    // The totals are integers in units of 1e-5 degree, so 3850000 becomes 38.5.
                    geocoord.Latitude = Convert.ToDouble(currentLat) / 100000.0;
                    geocoord.Longitude = Convert.ToDouble(currentLng) / 100000.0;
                    geocoords.Add(geocoord);
                }
            }
            catch {
                return new List<GeoCoordinate>();
            }

            return geocoords;
        }

        /// <summary>
        /// Moves radius meters from this point along the bearing with rhumb-line math. The
        /// angular distance is in radians: 1000 m gives about 0.000157.
        /// </summary>
        public GeoCoordinate GetPointFromCircle(double radius, Bearing bearing)
        {
            var toRadians = new Func<double, double>(
                (deg) =>
                {
                    return deg * Math.PI / 180;
                });

            var toDegrees = new Func<double, double>(
                (rad) =>
                {
                    return rad * 180 / Math.PI;
                });

            var angularDistance = radius / 1000 / 6371d;

            var lat = toRadians(Latitude);
            var lon = toRadians(Longitude);

            // The enum value is cast to int and used directly as degrees clockwise from north. A
            // value of 0 moves due north, since cos 0 = 1 and sin 0 = 0.
            var brng = toRadians((int)bearing);

            var lat2 = lat + angularDistance * Math.Cos(brng);

            var dLat = lat2 - lat;
            var dPhi = Math.Log(
            Math.Tan(lat2 / 2 + Math.PI / 4) / Math.Tan(lat / 2 + Math.PI / 4));

            // On an east-west course dLat is near zero and dLat/dPhi would be 0/0, so cos(lat),
            // the limit of that ratio, is used instead.
            var q = Math.Abs(dLat) > 0.0000000001 ? dLat / dPhi : Math.Cos(lat);

            var dLon = angularDistance * Math.Sin(brng) / q;

            // check for some daft bugger going past the pole, normalise latitude if so
            if (Math.Abs(lat2) > Math.PI / 2)
            {
                // A latitude carried past a pole is reflected back, so the radian equivalent of
                // 95° north becomes 85°.
                lat2 = lat2 > 0 ? Math.PI - lat2 : -Math.PI - lat2;
            }

            // Adding π, reducing modulo 2π and subtracting π wraps an eastward overflow: 181° ends
            // up at about -179°.
            var lon2 = ((lon + dLon + Math.PI) % (2 * Math.PI)) - Math.PI;

            return new GeoCoordinate
            {
                Longitude = toDegrees(lon2),
                Latitude = toDegrees(lat2),
            };
        }


        public override string ToString()
        {
            // Double.ToString follows the current culture, so a decimal comma is replaced with a
            // period to leave the comma only as the separator: 48,85 and 2,35 give "48.85,2.35".
            return $"{Latitude.ToString().Replace(",", ".")},{Longitude.ToString().Replace(",", ".")}";
        }
    }
}
