// Stand-in for Google Maps (Android.Gms.Maps): map objects kept in memory, a Web Mercator camera, events fired by the device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0, MapTypeNormal = 1, MapTypeSatellite = 2, MapTypeTerrain = 3, MapTypeHybrid = 4;
        // Size of the map view in density-independent pixels (tiles are 256 of them).
        public const int ViewWidth = 412, ViewHeight = 412;

        readonly List<Marker> markers = new List<Marker>();
        readonly List<Polyline> polylines = new List<Polyline>();
        readonly List<Circle> circles = new List<Circle>();
        readonly List<TileOverlay> tileOverlays = new List<TileOverlay>();
        int nextId;
        float minZoom = 2, maxZoom = 21;

        public IReadOnlyList<Marker> Markers => markers;
        public IReadOnlyList<Polyline> Polylines => polylines;
        public IReadOnlyList<Circle> Circles => circles;
        public IReadOnlyList<TileOverlay> TileOverlays => tileOverlays;

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);
        public Projection Projection => new Projection(CameraPosition);
        public UiSettings UiSettings { get; } = new UiSettings();
        public int MapType { get; set; } = MapTypeNormal;
        public bool MyLocationEnabled { get; set; }
        public bool BuildingsEnabled { get; set; } = true;

        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<PolylineClickEventArgs> PolylineClick;
        public event EventHandler<CameraChangeEventArgs> CameraChange;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, "m" + nextId++, options);
            markers.Add(marker);
            return marker;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this, "pl" + nextId++, options);
            polylines.Add(polyline);
            return polyline;
        }

        public Circle AddCircle(CircleOptions options)
        {
            var circle = new Circle(this, "ci" + nextId++, options);
            circles.Add(circle);
            return circle;
        }

        public TileOverlay AddTileOverlay(TileOverlayOptions options)
        {
            var overlay = new TileOverlay(this, "to" + nextId++, options);
            tileOverlays.Add(overlay);
            overlay.Refresh();
            return overlay;
        }

        internal void Remove(Java.Lang.Object item)
        {
            markers.Remove(item as Marker);
            polylines.Remove(item as Polyline);
            circles.Remove(item as Circle);
            tileOverlays.Remove(item as TileOverlay);
        }

        public void Clear()
        {
            markers.Clear();
            polylines.Clear();
            circles.Clear();
            tileOverlays.Clear();
        }

        public void SetMinZoomPreference(float minZoomPreference) => minZoom = minZoomPreference;
        public void SetMaxZoomPreference(float maxZoomPreference) => maxZoom = maxZoomPreference;

        // The stand-in animates in no time: an animated move ends where MoveCamera would.
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

        // Also what the device calls when the user pans or zooms.
        public void MoveCamera(CameraUpdate update)
        {
            var p = update.Apply(CameraPosition);
            CameraPosition = new CameraPosition(p.Target, Math.Clamp(p.Zoom, minZoom, maxZoom), p.Tilt, p.Bearing);
            foreach (var overlay in tileOverlays) overlay.Refresh();
            // Listeners hear of it after the move, from the UI queue, as on Android.
            var position = CameraPosition;
            ActivityHost.Post(() => CameraChange?.Invoke(this, new CameraChangeEventArgs(position)));
        }

        /// <summary>
        /// The bitmap is blank and is always ViewWidth by ViewHeight; the Maps SDK hands over an
        /// image of the map as it is drawn on screen.
        /// </summary>
        public void Snapshot(ISnapshotReadyCallback callback) =>
            ActivityHost.Post(() => callback.OnSnapshotReady(Graphics.Bitmap.CreateBitmap(ViewWidth, ViewHeight, Graphics.Bitmap.Config.Argb8888)));

        // Device input: a tap on the map, a marker or a polyline.
        public void PerformMapClick(LatLng point) => MapClick?.Invoke(this, new MapClickEventArgs(point));

        public void PerformMarkerClick(Marker marker) => MarkerClick?.Invoke(this, new MarkerClickEventArgs(marker));

        public void PerformPolylineClick(Polyline polyline)
        {
            if (polyline.Clickable) PolylineClick?.Invoke(this, new PolylineClickEventArgs(polyline));
        }

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }
            public LatLng Point { get; }
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        public class PolylineClickEventArgs : EventArgs
        {
            public PolylineClickEventArgs(Polyline polyline) { Polyline = polyline; }
            public Polyline Polyline { get; }
        }

        public class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position) { Position = position; }
            public CameraPosition Position { get; }
        }

        public interface ISnapshotReadyCallback
        {
            void OnSnapshotReady(Graphics.Bitmap snapshot);
        }
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool MapToolbarEnabled { get; set; } = true;
    }

    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        // The map this fragment shows; the device reaches it here.
        public GoogleMap Map { get; } = new GoogleMap();

        public void GetMapAsync(IOnMapReadyCallback callback) => ActivityHost.Post(() => callback.OnMapReady(Map));
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) { Apply = apply; }
        internal Func<CameraPosition, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(p => new CameraPosition(latLng, zoom, p.Tilt, p.Bearing));

        // The largest zoom at which the bounds, plus padding pixels on each side, fit the view.
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(p =>
        {
            double x1 = Mercator.X(bounds.Southwest.Longitude), x2 = Mercator.X(bounds.Northeast.Longitude);
            double y1 = Mercator.Y(bounds.Northeast.Latitude), y2 = Mercator.Y(bounds.Southwest.Latitude);
            if (x2 < x1) x2 += 1;
            // The zoom is fitted to the fixed ViewWidth by ViewHeight, not to a measured view, so
            // it works before layout; the Maps SDK uses the laid-out map size and throws
            // IllegalStateException if this overload is applied before the map has been laid out.
            var zoom = Math.Log2(Math.Min((GoogleMap.ViewWidth - 2.0 * padding) / Math.Max(x2 - x1, 1e-9), (GoogleMap.ViewHeight - 2.0 * padding) / Math.Max(y2 - y1, 1e-9)) / 256);
            var centre = new LatLng(Mercator.Latitude((y1 + y2) / 2), Mercator.Longitude((x1 + x2) / 2));
            return new CameraPosition(centre, (float)Math.Max(0, zoom), p.Tilt, p.Bearing);
        });
    }

    public sealed class Projection : Java.Lang.Object
    {
        /// <summary>
        /// Tilt and bearing are ignored, and the view is the fixed 412 square; the Maps SDK's
        /// visible region follows the tilted, rotated camera over the real view size.
        /// </summary>
        internal Projection(CameraPosition camera)
        {
            var scale = 256 * Math.Pow(2, camera.Zoom);
            double x = Mercator.X(camera.Target.Longitude), y = Mercator.Y(camera.Target.Latitude);
            double dx = GoogleMap.ViewWidth / 2.0 / scale, dy = GoogleMap.ViewHeight / 2.0 / scale;
            var southwest = new LatLng(Mercator.Latitude(Math.Min(1, y + dy)), Mercator.Longitude(x - dx));
            var northeast = new LatLng(Mercator.Latitude(Math.Max(0, y - dy)), Mercator.Longitude(x + dx));
            VisibleRegion = new VisibleRegion(new LatLngBounds(southwest, northeast));
        }

        public VisibleRegion VisibleRegion { get; }
    }

    // Web Mercator on the unit square: x east from longitude -180, y south from the top edge.
    static class Mercator
    {
        public static double X(double longitude) => (longitude + 180) / 360;
        public static double Y(double latitude)
        {
            var s = Math.Sin(Math.Clamp(latitude, -85.05112878, 85.05112878) * Math.PI / 180);
            return 0.5 - Math.Log((1 + s) / (1 - s)) / (4 * Math.PI);
        }
        public static double Longitude(double x) => (x - Math.Floor(x)) * 360 - 180;
        public static double Latitude(double y) => Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y))) * 180 / Math.PI;

        // The tile holding a point at an integer zoom level.
        public static (int x, int y, int zoom) Tile(LatLng point, float zoom)
        {
            var z = Math.Max(0, (int)Math.Floor(zoom));
            var n = 1 << z;
            return (Math.Clamp((int)(X(point.Longitude) * n), 0, n - 1), Math.Clamp((int)(Y(point.Latitude) * n), 0, n - 1), z);
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = Math.Clamp(latitude, -90, 90);
            Longitude = longitude >= -180 && longitude < 180 ? longitude : ((longitude - 180) % 360 + 360) % 360 - 180;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override bool Equals(object o) => o is LatLng l && l.Latitude == Latitude && l.Longitude == Longitude;
        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
        public override string ToString() => FormattableString.Invariant($"lat/lng: ({Latitude},{Longitude})");
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        /// <summary>
        /// No check is made here; the Maps SDK throws IllegalArgumentException when the southwest
        /// latitude is above the northeast one.
        /// </summary>
        public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }

        public LatLng Southwest { get; }
        public LatLng Northeast { get; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly List<LatLng> points = new List<LatLng>();

            public Builder Include(LatLng point) { points.Add(point); return this; }

            public LatLngBounds Build()
            {
                if (points.Count == 0) throw new InvalidOperationException("no included points");
                // Longitudes run from the smallest to the largest, so points on either side of the
                // 180th meridian give bounds that go the long way round the globe; the Maps SDK
                // builder takes the narrower span across the meridian.
                return new LatLngBounds(new LatLng(points.Min(p => p.Latitude), points.Min(p => p.Longitude)),
                    new LatLng(points.Max(p => p.Latitude), points.Max(p => p.Longitude)));
            }
        }
    }

    public sealed class VisibleRegion : Java.Lang.Object
    {
        internal VisibleRegion(LatLngBounds bounds) { LatLngBounds = bounds; }
        public LatLngBounds LatLngBounds { get; }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing) { Target = target; Zoom = zoom; Tilt = tilt; Bearing = bearing; }

        public LatLng Target { get; }
        public float Zoom { get; }
        public float Tilt { get; }
        public float Bearing { get; }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Graphics.Bitmap bitmap, int resourceId) { Bitmap = bitmap; ResourceId = resourceId; }

        // What the icon was made from (for the device to print): a bitmap, a drawable id, or neither (the default marker).
        public Graphics.Bitmap Bitmap { get; }
        public int ResourceId { get; }
    }

    public sealed class BitmapDescriptorFactory : Java.Lang.Object
    {
        public static BitmapDescriptor FromBitmap(Graphics.Bitmap image) => new BitmapDescriptor(image ?? throw new ArgumentNullException(nameof(image)), 0);

        // Like Android, a drawable id naming no file fails here.
        public static BitmapDescriptor FromResource(int resourceId)
        {
            Application.Context.Resources.GetResourceEntryName(resourceId);
            return new BitmapDescriptor(null, resourceId);
        }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        internal LatLng position;
        internal BitmapDescriptor icon;
        internal float rotation;

        public MarkerOptions SetPosition(LatLng latlng) { position = latlng; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { this.icon = icon; return this; }
        public MarkerOptions SetRotation(float rotation) { this.rotation = rotation; return this; }
    }

    public sealed class Marker : Java.Lang.Object
    {
        readonly Maps.GoogleMap map;

        internal Marker(Maps.GoogleMap map, string id, MarkerOptions o)
        {
            this.map = map;
            Id = id;
            Position = o.position ?? throw new ArgumentException("no position set on MarkerOptions");
            Icon = o.icon;
            Rotation = o.rotation;
        }

        public string Id { get; }
        public LatLng Position { get; }
        public BitmapDescriptor Icon { get; }
        public float Rotation { get; }
        public void Remove() => map.Remove(this);
    }

    public sealed class PolylineOptions : Java.Lang.Object
    {
        internal readonly List<LatLng> points = new List<LatLng>();
        internal int color = unchecked((int)0xFF000000);
        internal bool clickable;

        public PolylineOptions Add(params LatLng[] points) { this.points.AddRange(points); return this; }
        public PolylineOptions InvokeColor(int color) { this.color = color; return this; }
        public PolylineOptions Clickable(bool clickable) { this.clickable = clickable; return this; }
    }

    public sealed class Polyline : Java.Lang.Object
    {
        readonly Maps.GoogleMap map;

        internal Polyline(Maps.GoogleMap map, string id, PolylineOptions o)
        {
            this.map = map;
            Id = id;
            Points = o.points.ToList();
            Color = o.color;
            Clickable = o.clickable;
        }

        public string Id { get; }
        public IList<LatLng> Points { get; }
        public int Color { get; set; }
        public bool Clickable { get; }
        public void Remove() => map.Remove(this);
    }

    public sealed class CircleOptions : Java.Lang.Object
    {
        internal LatLng center;
        internal double radius;
        internal int fillColor;

        public CircleOptions InvokeCenter(LatLng center) { this.center = center; return this; }
        public CircleOptions InvokeRadius(double radius) { this.radius = radius; return this; }
        public CircleOptions InvokeFillColor(int color) { fillColor = color; return this; }
    }

    public sealed class Circle : Java.Lang.Object
    {
        readonly Maps.GoogleMap map;

        internal Circle(Maps.GoogleMap map, string id, CircleOptions o)
        {
            this.map = map;
            Id = id;
            Center = o.center ?? throw new ArgumentException("no center set on CircleOptions");
            Radius = o.radius;
            FillColor = o.fillColor;
        }

        public string Id { get; }
        public LatLng Center { get; }
        public double Radius { get; }
        public int FillColor { get; }
        public void Remove() => map.Remove(this);
    }

    public interface ITileProvider
    {
        Tile GetTile(int x, int y, int zoom);
    }

    public sealed class Tile : Java.Lang.Object
    {
        public Tile(int width, int height, byte[] data) { Width = width; Height = height; Data = data; }

        public int Width { get; }
        public int Height { get; }
        public byte[] Data { get; }
    }

    public sealed class TileOverlayOptions : Java.Lang.Object
    {
        internal ITileProvider provider;
        internal bool visible = true;

        public TileOverlayOptions InvokeTileProvider(ITileProvider tileProvider) { provider = tileProvider; return this; }
        // Fading and transparency only change how tiles are drawn.
        public TileOverlayOptions InvokeFadeIn(bool fadeIn) => this;
        public TileOverlayOptions Visible(bool visible) { this.visible = visible; return this; }
        public TileOverlayOptions InvokeTransparency(float transparency) => this;
    }

    // A visible overlay asks its provider for the tile under the camera centre, off the UI thread as the map renderer does.
    public sealed class TileOverlay : Java.Lang.Object
    {
        readonly Maps.GoogleMap map;
        readonly ITileProvider provider;
        bool visible;
        int fetches;

        internal TileOverlay(Maps.GoogleMap map, string id, TileOverlayOptions o)
        {
            this.map = map;
            Id = id;
            provider = o.provider ?? throw new ArgumentException("no tile provider set on TileOverlayOptions");
            visible = o.visible;
        }

        public string Id { get; }

        public bool Visible
        {
            get => visible;
            set { var shown = value && !visible; visible = value; if (shown) Refresh(); }
        }

        // For the device: the last tile asked for ("x/y/zoom"), what the provider gave (null: none), and the fetch under way.
        public string TileKey { get; private set; }
        public Tile Tile { get; private set; }
        public Task Fetching { get; private set; } = Task.CompletedTask;

        public void Remove() => map.Remove(this);

        internal void Refresh()
        {
            if (!visible || !map.TileOverlays.Contains(this)) return;
            // Only this one tile is fetched; the Maps SDK asks the provider for each tile covering
            // the visible region.
            var (x, y, zoom) = Maps.Mercator.Tile(map.CameraPosition.Target, map.CameraPosition.Zoom);
            var fetch = ++fetches;
            TileKey = $"{x}/{y}/{zoom}";
            Fetching = Task.Run(() =>
            {
                var tile = provider.GetTile(x, y, zoom);
                if (fetch == fetches) Tile = tile;
            });
        }
    }
}
