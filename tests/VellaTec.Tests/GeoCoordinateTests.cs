/*
 * Checks `GeoCoordinate`: decoding Google's encoded polyline format into a point list, the
 * distance between two identical points, and `DirectionDetails` decoding its own `EncodedPoints`
 * string.
 */
using VellaTec.Client.Application.Model;
using Xunit;

namespace VellaTec.Tests
{
    public class GeoCoordinateTests
    {
        [Fact]
        public void DecodesGoogleEncodedPolyline()
        {
            // The example of Google's encoded polyline format.
            var points = GeoCoordinate.DecodePoints("_p~iF~ps|U_ulLnnqC_mqNvxq`@");

            Assert.Equal(3, points.Count);
            // Each pair of values is compared exactly, as (latitude, longitude).
            Assert.Equal((38.5, -120.2), (points[0].Latitude, points[0].Longitude));
            Assert.Equal((40.7, -120.95), (points[1].Latitude, points[1].Longitude));
            Assert.Equal((43.252, -126.453), (points[2].Latitude, points[2].Longitude));
        }

        [Fact]
        public void DistanceBetweenEqualPointsIsZero()
        {
            var point = new GeoCoordinate(41.1, 2.35);

            Assert.Equal(0, point.Distance(new GeoCoordinate(41.1, 2.35)));
        }

        [Fact]
        public void DirectionDetailsDecodesItsOwnPoints()
        {
            // Only the first point of the longer string used in the test above, so exactly one
            // coordinate comes out.
            var direction = new DirectionDetails { EncodedPoints = "_p~iF~ps|U" };

            Assert.Equal(38.5, Assert.Single(direction.DecodePoints()).Latitude);
        }
    }
}
