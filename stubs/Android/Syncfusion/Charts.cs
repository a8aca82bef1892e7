// Stand-in for Syncfusion's Android chart (Com.Syncfusion.Charts) and Syncfusion.Licensing: nothing drawn; layout passes and trackball moves call the behaviours as the real chart does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Com.Syncfusion.Charts
{
    public enum Visibility { Visible, Collapsed, Gone }
    public enum DateTimeIntervalType { Auto, Minutes, Hours, Days }
    public enum DateTimeDeltaType { Auto, Minutes, Hours, Days }
    public enum ChartAutoScrollingMode { Start, End }
    public enum ZoomMode { X, Y, XY }

    public abstract class ChartBase : Android.Widget.FrameLayout
    {
        protected ChartBase(Context context) : base(context) { }
    }

    public class SfChart : ChartBase
    {
        ChartAxis primaryAxis;
        RangeAxisBase secondaryAxis;
        bool layoutPending;

        public SfChart(Context context) : base(context)
        {
            Title = new Android.Widget.TextView(context);
            Series.CollectionChanged += (s, e) =>
            {
                foreach (var series in e.NewItems?.Cast<ChartSeries>() ?? Enumerable.Empty<ChartSeries>())
                {
                    series.chart = this;
                    (series as CartesianSeries)?.YAxis?.Attach(this, true);
                }
                QueueLayout();
            };
            Behaviors.CollectionChanged += (s, e) =>
            {
                foreach (var behavior in e.NewItems?.Cast<ChartBehavior>() ?? Enumerable.Empty<ChartBehavior>()) behavior.Chart = this;
                QueueLayout();
            };
        }

        public ChartSeriesCollection Series { get; } = new ChartSeriesCollection();
        public ChartAnnotationCollection Annotations { get; } = new ChartAnnotationCollection();
        public ChartBehaviorCollection Behaviors { get; } = new ChartBehaviorCollection();
        public ChartLegend Legend { get; } = new ChartLegend();
        public Android.Widget.TextView Title { get; }
        // For the device: the data index the trackball last showed, -1 before any.
        public int TrackballIndex { get; internal set; } = -1;

        public ChartAxis PrimaryAxis
        {
            get => primaryAxis;
            set { primaryAxis = value; value?.Attach(this, false); QueueLayout(); }
        }

        public RangeAxisBase SecondaryAxis
        {
            get => secondaryAxis;
            set { secondaryAxis = value; value?.Attach(this, true); QueueLayout(); }
        }

        public float ValueToPoint(ChartAxis axis, double value) => axis.ValueToPoint(value);

        // Pixel size of the plot area: the screen's width, the height the layout gives.
        internal float PlotWidth => ActivityHost.DisplayMetrics.WidthPixels;
        internal float PlotHeight => LayoutParameters?.Height > 0 ? LayoutParameters.Height : ActivityHost.DisplayMetrics.HeightPixels / 4;

        // Device input: the user drags the trackball onto the data point at this index.
        public void MoveTrackball(int index)
        {
            foreach (var trackball in Behaviors.OfType<ChartTrackballBehavior>().ToList()) trackball.ShowAt(index);
        }

        // Like a view's requestLayout: one layout pass is queued on the UI thread.
        internal void QueueLayout()
        {
            if (layoutPending) return;
            layoutPending = true;
            ActivityHost.Post(() =>
            {
                layoutPending = false;
                primaryAxis?.ApplyAutoScrolling();
                foreach (var trackball in Behaviors.OfType<ChartTrackballBehavior>().ToList()) trackball.OnLayoutUpdated();
            });
        }

        // Values of one bound property of the series' items (dates as OLE automation dates, like the real chart).
        internal static List<double> Values(ChartSeries series, string path)
        {
            var values = new List<double>();
            if (series.ItemsSource == null || path == null) return values;
            foreach (var item in series.ItemsSource)
            {
                var value = item?.GetType().GetProperty(path)?.GetValue(item);
                values.Add(value switch
                {
                    null => double.NaN,
                    DateTime d => d.ToOADate(),
                    DateTimeOffset d => d.DateTime.ToOADate(),
                    _ => Convert.ToDouble(value)
                });
            }
            return values;
        }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries> { }
    public class ChartAnnotationCollection : ObservableCollection<ChartAnnotation> { }
    public class ChartBehaviorCollection : ObservableCollection<ChartBehavior> { }

    public class ChartLegend
    {
        public Visibility Visibility { get; set; } = Visibility.Gone;
        public bool ToggleSeriesVisibility { get; set; }
        public ChartLegendLabelStyle LabelStyle { get; } = new ChartLegendLabelStyle();
    }

    public class ChartLegendLabelStyle
    {
        public Color TextColor { get; set; }
    }

    public class ChartLabelStyle
    {
        public string LabelFormat { get; set; }
    }

    public class ChartAxisLabelStyle : ChartLabelStyle { }
    public class ChartTrackballAxisLabelStyle : ChartLabelStyle { }

    public class DoubleRange
    {
        public DoubleRange(double start, double end) { Start = start; End = end; }

        public double Start { get; }
        public double End { get; }
        public double Delta => End - Start;
        public double Median => (Start + End) / 2;
    }

    public abstract class ChartAxis
    {
        internal SfChart chart;
        bool vertical, autoScrollPending;
        double autoScrollingDelta = double.NaN, zoomFactor = 1, zoomPosition;

        public Visibility Visibility { get; set; } = Visibility.Visible;
        public bool ShowMajorGridLines { get; set; } = true;
        public bool ShowTrackballInfo { get; set; }
        public ChartAutoScrollingMode AutoScrollingMode { get; set; } = ChartAutoScrollingMode.End;
        public ChartAxisLabelStyle LabelStyle { get; } = new ChartAxisLabelStyle();
        public ChartTrackballAxisLabelStyle TrackballLabelStyle { get; } = new ChartTrackballAxisLabelStyle();

        public double AutoScrollingDelta
        {
            get => autoScrollingDelta;
            set { autoScrollingDelta = value; autoScrollPending = true; chart?.QueueLayout(); }
        }

        // Zooming changes the layout, so the chart lays out again.
        public double ZoomFactor
        {
            get => zoomFactor;
            set { zoomFactor = Math.Clamp(value, 0, 1); chart?.QueueLayout(); }
        }

        public double ZoomPosition
        {
            get => zoomPosition;
            set { zoomPosition = Math.Clamp(value, 0, 1); chart?.QueueLayout(); }
        }

        public DoubleRange VisibleRange
        {
            get
            {
                var range = ActualRange;
                return new DoubleRange(range.Start + zoomPosition * range.Delta, range.Start + (zoomPosition + zoomFactor) * range.Delta);
            }
        }

        // The data range of the series this axis serves.
        internal virtual DoubleRange ActualRange
        {
            get
            {
                var series = chart?.Series.Where(s => vertical ? (s is CartesianSeries c && c.YAxis != null ? c.YAxis == this : chart.SecondaryAxis == this) : chart.PrimaryAxis == this);
                var values = series?.OfType<CartesianSeries>().SelectMany(s => SfChart.Values(s, vertical ? s.YBindingPath : s.XBindingPath)).Where(v => !double.IsNaN(v)).ToList();
                return values == null || values.Count == 0 ? new DoubleRange(0, 1) : new DoubleRange(values.Min(), values.Max());
            }
        }

        internal virtual double DeltaUnit => 1;

        internal void Attach(SfChart chart, bool vertical)
        {
            this.chart = chart;
            this.vertical = vertical;
            autoScrollPending = !double.IsNaN(autoScrollingDelta);
        }

        // Shows AutoScrollingDelta of the range, from its start or its end, once the data is known; zooming lays out again.
        internal void ApplyAutoScrolling()
        {
            if (!autoScrollPending || double.IsNaN(autoScrollingDelta) || chart.Series.Count == 0) return;
            autoScrollPending = false;
            var range = ActualRange.Delta;
            ZoomFactor = range > 0 ? Math.Min(1, autoScrollingDelta * DeltaUnit / range) : 1;
            ZoomPosition = AutoScrollingMode == ChartAutoScrollingMode.Start ? 0 : 1 - zoomFactor;
        }

        public float ValueToPoint(double value)
        {
            var range = VisibleRange;
            var ratio = range.Delta == 0 ? 0 : (value - range.Start) / range.Delta;
            return (float)(vertical ? (1 - ratio) * chart.PlotHeight : ratio * chart.PlotWidth);
        }

        internal double PointToValue(float point)
        {
            var range = VisibleRange;
            return range.Start + (vertical ? 1 - point / chart.PlotHeight : point / chart.PlotWidth) * range.Delta;
        }
    }

    public abstract class RangeAxisBase : ChartAxis
    {
        public bool ShowMinorGridLines { get; set; } = true;
    }

    public class DateTimeAxis : RangeAxisBase
    {
        public DateTimeIntervalType IntervalType { get; set; }
        public DateTimeDeltaType AutoScrollingDeltaType { get; set; }

        // In days, as dates are: the delta's own unit, else the interval's.
        internal override double DeltaUnit => (AutoScrollingDeltaType == DateTimeDeltaType.Auto ? (int)IntervalType : (int)AutoScrollingDeltaType) switch
        {
            1 => 1.0 / 1440,
            2 => 1.0 / 24,
            _ => 1
        };
    }

    public class NumericalAxis : RangeAxisBase
    {
        public double Minimum { get; set; } = double.NaN;
        public double Maximum { get; set; } = double.NaN;

        internal override DoubleRange ActualRange
        {
            get
            {
                var data = base.ActualRange;
                return new DoubleRange(double.IsNaN(Minimum) ? data.Start : Minimum, double.IsNaN(Maximum) ? data.End : Maximum);
            }
        }
    }

    public abstract class ChartSeries
    {
        internal SfChart chart;
        IEnumerable itemsSource;

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set { itemsSource = value; chart?.QueueLayout(); }
        }

        public Color Color { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public bool TooltipEnabled { get; set; }
        public bool DataPointSelectionEnabled { get; set; }
        public int SelectedDataPointIndex { get; set; } = -1;
        public Visibility Visibility { get; set; } = Visibility.Visible;
    }

    public abstract class CartesianSeries : ChartSeries
    {
        RangeAxisBase yAxis;

        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public ChartDataMarker DataMarker { get; } = new ChartDataMarker();
        public bool ShowTrackballInfo { get; set; } = true;

        public RangeAxisBase YAxis
        {
            get => yAxis;
            set { yAxis = value; if (chart != null) value?.Attach(chart, true); }
        }
    }

    public class SplineAreaSeries : CartesianSeries
    {
        public float StrokeWidth { get; set; }
    }

    public class FastLineSeries : CartesianSeries
    {
        public float StrokeWidth { get; set; } = 2;
    }

    public class ChartDataMarker
    {
        public bool ShowLabel { get; set; }
    }

    public class ChartPointInfo
    {
        internal ChartPointInfo(ChartSeries series, int index) { Series = series; DataPointIndex = index; }

        public ChartSeries Series { get; }
        public int DataPointIndex { get; }
    }

    public abstract class ChartBehavior
    {
        public SfChart Chart { get; internal set; }

        protected internal virtual void OnDoubleTap(float pointX, float pointY) { }
        protected internal virtual void OnScroll(float pointX, float pointY, float distanceX, float distanceY) { }
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        /// <summary>
        /// This stub only stores the mode: no pinch or double tap zooms or pans here, and the chart
        /// never calls OnDoubleTap or OnScroll, unlike the real behaviour.
        /// </summary>
        public ZoomMode ZoomMode { get; set; } = ZoomMode.XY;
    }

    public class ChartTrackballBehavior : ChartBehavior
    {
        protected internal virtual void OnLayoutUpdated() { }
        /// <summary>
        /// This chart never calls this. A trackball moves only through Show or MoveTrackball,
        /// whereas the real chart shows it on a long press.
        /// </summary>
        protected internal virtual void OnLongPress(float pointX, float pointY) { }

        // Draws one series' label; the stand-in draws nothing.
        protected virtual void DrawLabel(Canvas canvas, ChartPointInfo pointInfo, RectF rect) { }

        // Moves the trackball to the data point nearest the x pixel.
        public void Show(float pointX, float pointY)
        {
            var series = Chart?.Series.OfType<CartesianSeries>().FirstOrDefault();
            if (series == null || Chart.PrimaryAxis == null) return;
            var x = Chart.PrimaryAxis.PointToValue(pointX);
            var values = SfChart.Values(series, series.XBindingPath);
            if (values.Count == 0) return;
            ShowAt(values.Select((v, i) => (d: double.IsNaN(v) ? double.MaxValue : Math.Abs(v - x), i)).Min().i);
        }

        protected void UpdateTrackballPosition(float pointX, float pointY) => Show(pointX, pointY);

        // One label per visible series showing trackball info, each with the data index.
        internal void ShowAt(int index)
        {
            Chart.TrackballIndex = index;
            var canvas = new Canvas(Bitmap.CreateBitmap((int)Chart.PlotWidth, (int)Chart.PlotHeight, Bitmap.Config.Argb8888));
            foreach (var series in Chart.Series.OfType<CartesianSeries>().Where(s => s.Visibility == Visibility.Visible && s.ShowTrackballInfo).ToList())
                DrawLabel(canvas, new ChartPointInfo(series, index), new RectF());
        }
    }

    public abstract class ChartAnnotation
    {
        // A DateTime or a double.
        public object X1 { get; set; }
        public double Y1 { get; set; }
    }

    public abstract class ShapeAnnotation : ChartAnnotation
    {
        public string Text { get; set; }
    }

    public abstract class LineAnnotation : ShapeAnnotation { }

    public class VerticalLineAnnotation : LineAnnotation { }

    public class ViewAnnotation : ChartAnnotation
    {
        public Android.Views.View View { get; set; }
    }
}

// Imported by the app; nothing in it is used.
namespace Com.Syncfusion.Charts.Behaviors
{
    public static class Placeholder { }
}

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static string LicenseKey { get; private set; }

        /// <summary>
        /// This stub only keeps the key; the real provider checks it, which never happens here.
        /// </summary>
        public static void RegisterLicense(string licenseKey) => LicenseKey = licenseKey;
    }
}
