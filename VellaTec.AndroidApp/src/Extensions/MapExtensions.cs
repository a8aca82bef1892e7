/*
 * Extension methods that set up a GoogleMap, apply its layer, move its camera, and draw markers,
 * lines, circles and whole ways from GeoCoordinate values. The public helpers go through three
 * private ones: Circle with a fill colour, Move for animated or instant camera updates, and
 * ToLatLng. DisplayRide puts these together. It decodes a way's points, draws them as a circle or
 * as a line with end markers, and then can frame them.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using VellaTec.AndroidApp.Dialogs;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Extensions
{
    public static class MapExtensions
    {
        /// <summary>
        /// enableLayer shows the buildings layer.
        /// </summary>
        public static void Setup(this GoogleMap map, bool myLocationEnabled = true, bool mapToolbarEnabled = false, bool enableLayer = false)
        {
            map.MyLocationEnabled = myLocationEnabled;
            map.UiSettings.MapToolbarEnabled = mapToolbarEnabled;
            map.BuildingsEnabled = enableLayer;
        }

        /// <summary>
        /// Shows the layer picked in LayerMapDialog; a premium layer needs a subscription, else
        /// the normal map shows.
        /// </summary>
        public static void ApplyCustomLayer(this GoogleMap map, bool isPremium)
        {
            var layer = LayerMapDialog.GetLayer();
            // The stored layer is left as it is. A non-subscriber sees the normal map, and the
            // next call made with isPremium true shows the stored layer again.
            map.MapType = layer.Premium && !isPremium ? GoogleMap.MapTypeNormal : layer.MapType;
        }

        public static void Center(this GoogleMap map, LatLng position, float zoom, bool animate = false)
        {
            // Keeps the given zoom, unlike the bounds overload, which picks its own.
            map.Move(CameraUpdateFactory.NewLatLngZoom(position, zoom), animate);
        }

        public static void Center(this GoogleMap map, GeoCoordinate position, float zoom, bool animate = false)
        {
            map.Center(position.ToLatLng(), zoom, animate);
        }

        /// <summary>
        /// Frames all the points.
        /// </summary>
        public static void Center(this GoogleMap map, IEnumerable<GeoCoordinate> points, bool animate = false)
        {
            var bounds = new LatLngBounds.Builder();
            foreach (var point in points)
                bounds.Include(point.ToLatLng());
            // 50 is the padding in pixels around the bounds. Build throws when no point was
            // included, so points must not be empty.
            map.Move(CameraUpdateFactory.NewLatLngBounds(bounds.Build(), 50), animate);
        }

        public static Marker AddMarker(this GoogleMap map, GeoCoordinate position, int iconResourceId = 0)
        {
            var options = new MarkerOptions().SetPosition(position.ToLatLng());
            // 0 means no custom icon, which leaves the map's default marker.
            if (iconResourceId != 0)
                options.SetIcon(BitmapDescriptorFactory.FromResource(iconResourceId));
            return map.AddMarker(options);
        }

        /// <summary>
        /// The colour defaults to opaque black.
        /// </summary>
        public static Polyline AddPolyline(this GoogleMap map, IEnumerable<GeoCoordinate> points, bool clickable, int color = unchecked((int)0xFF000000))
        {
            // ToLatLng here is the private extension below, used as a method group.
            return map.AddPolyline(new PolylineOptions().Add(points.Select(ToLatLng).ToArray()).Clickable(clickable).InvokeColor(color));
        }

        public static Circle Circle(this GoogleMap map, GeoCoordinate center, double radiusMeters)
        {
            // A fill of 0 is fully transparent, so this circle is an outline only.
            return map.Circle(center, radiusMeters, 0);
        }

        /// <summary>
        /// The radius runs from the centre to radiusPoint; a filled circle is shaded.
        /// </summary>
        public static Circle Circle(this GoogleMap map, GeoCoordinate center, GeoCoordinate radiusPoint, bool filled)
        {
            // The fill is an Android ARGB colour int whose high byte is the alpha. The radius is
            // the distance from the centre to radiusPoint.
            return map.Circle(center, center.Distance(radiusPoint), filled ? 0x300000FF : 0);
        }

        /// <summary>
        /// A walking way is the circle of its two points (centre, radius point), any other way
        /// its line between start and end markers.
        /// </summary>
        public static void DisplayRide(this GoogleMap map, WaySummary way, bool center, bool clickable)
        {
            var points = GeoCoordinate.DecodePoints(way.EncodedPoints);
            if (way.Type == WayType.Walking)
            {
                // Only the first and last points are used; any points between them are ignored.
                map.Circle(points.First(), points.Last(), true);
            }
            else
            {
                // Only the line honours clickable; markers and the walking circle are drawn the
                // same either way.
                map.AddPolyline(points, clickable);
                map.AddMarker(points.First(), Resource.Drawable.map_icon_start);
                map.AddMarker(points.Last(), Resource.Drawable.map_icon_end);
            }

            // Centring frames the decoded points. For a circle that is the centre and the radius
            // point, not the whole circle.
            if (center)
                map.Center(points);
        }

        static Circle Circle(this GoogleMap map, GeoCoordinate center, double radiusMeters, int fillColor)
        {
            return map.AddCircle(new CircleOptions().InvokeCenter(center.ToLatLng()).InvokeRadius(radiusMeters).InvokeFillColor(fillColor));
        }

        static void Move(this GoogleMap map, CameraUpdate update, bool animate)
        {
            // Animating moves the camera smoothly; otherwise it jumps at once.
            if (animate)
                map.AnimateCamera(update);
            else
                map.MoveCamera(update);
        }

        static LatLng ToLatLng(this GeoCoordinate coordinate)
        {
            return new LatLng(coordinate.Latitude, coordinate.Longitude);
        }
    }
}
