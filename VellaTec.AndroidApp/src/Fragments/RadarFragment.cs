/*
 * Shows a map with 25 hidden precipitation tile overlays spaced 15 minutes apart, plus a forecast
 * chart under it; moving the chart's trackball makes the overlay nearest the touched time visible.
 * OnCreateView asks for the map asynchronously, and OnMapReady stores it in googleMap. PlaceLoaded
 * waits for that field, then centers the map and marks the place. LoadPlaceInfos then rebuilds the
 * overlays, shows the first one and builds the chart. The tiles list, offset and currentTile are
 * shared by overlay building, RefreshTile and the trackball callback. For non-premium users only
 * the first three chart points keep their values, and touching a later point opens a subscription
 * dialog.
 */
#nullable enable

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Widget;
using Android.Content;

using AndroidX.CoordinatorLayout.Widget;
using AndroidX.AppCompat.App;

using Google.Android.Material.BottomSheet;

using Newtonsoft.Json;

using MediatR;

using VellaTec.Client.Application;
using VellaTec.Client.Application.Model;

using VellaTec.AndroidApp.Extensions;
using VellaTec.AndroidApp.Activities;
using VellaTec.AndroidApp.Controls;

using ChipGroup = Google.Android.Material.Chip.ChipGroup;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;

using Com.Syncfusion.Charts;

namespace VellaTec.AndroidApp.Fragments
{
    /// <summary>
    /// Receives the map through IOnMapReadyCallback; the place and its forecasts come from the base
    /// class fields place and weatherPlace.
    /// </summary>
    public class RadarFragment
    : WeatherPlaceFragmentBase
    , IOnMapReadyCallback
    {
        #region Members

        /// <summary>
        /// Picks the tile provider layer and, through GetForecastChartType, the chart type. Only
        /// the constructor assigns it here, so the chart type is always ShortRangeWeather.
        /// </summary>
        private MapLayer currentLayer;

        private GoogleMap googleMap;

        /// <summary>
        /// Index into tiles of the visible overlay. It is reset to 0 for each place and moved by
        /// the trackball.
        /// </summary>
        private int offset = 0;
        /// <summary>
        /// Zoom level used when centering on a newly loaded place; OnMapReady limits it to 0..9.
        /// </summary>
        private int zoom = 5;
        /// <summary>
        /// The overlay currently shown. RefreshTile hides it before showing the next, so at most
        /// one overlay from tiles is visible at a time.
        /// </summary>
        private TileOverlay currentTile;
        /// <summary>
        /// Each entry pairs a UTC Unix time in milliseconds with its overlay. Entries are added in
        /// loop order, so times ascend and index 0 is the nearest one.
        /// </summary>
        private readonly List<(long time, TileOverlay tileOverlay)> tiles = new List<(long time, TileOverlay tileOverlay)>();

        /// <summary>
        /// Removed before a new marker is added, so the map shows a single place marker.
        /// </summary>
        private Marker placeMarker;
        private SfChart chart;
        private CoordinatorLayout view;

        protected override int ViewResourceId => Resource.Layout.fragment_radar;

        private bool isSubscriptionPoppupOpen = false;
        #endregion
        #region Constructors

        public RadarFragment()
        {
            currentLayer = MapLayer.Radar;
        }

        #endregion

        #region Lifecycle
        /// <summary>
        /// The base call inflates ViewResourceId. The map is requested asynchronously, so googleMap
        /// is still null when this returns.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            Analytics.TrackEvent("Load RadarActivity");

            this.view = view.FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayout);

            var mapFragment = (SupportMapFragment)ChildFragmentManager.FindFragmentById(Resource.Id.map);
            mapFragment.GetMapAsync(this);

            chart = view.FindViewById<SfChart>(Resource.Id.radarChart);
            // The chart gets a quarter of the screen height, for example 2400 px tall gives 600
            // px.
            chart.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, Resources.DisplayMetrics.HeightPixels / 4);

            InitializePlace();

            return view;
        }


        public override void OnDetach()
        {
            base.OnDetach();
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Called once the map is ready. PlaceLoaded polls for the field set here.
        /// </summary>
        public void OnMapReady(GoogleMap map)
        {
            googleMap = map;
            googleMap.Setup(false);
            googleMap.SetMinZoomPreference(0);
            googleMap.SetMaxZoomPreference(9);
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. It removes the previous place's
        /// overlays and then adds 25 new ones, hidden and half transparent. The busy indicator is
        /// shown and hidden within the same call.
        /// </summary>
        private Task AddTilesAsync()
        {
            // Overlays from an earlier place are removed from the map before the list is cleared.
            foreach (var tile in tiles)
                tile.tileOverlay.Remove();
            tiles.Clear();

            MeltevelActivityBase?.ShowBusyIndicator();

            // i runs from 0 to 24 inclusive, giving 25 frames that cover now to 6 hours ahead; i =
            // 4 is 60 minutes ahead.
            for (var i = 0; i <= 24; ++i)
            {
                // The clock is read on every pass, so the times also differ by the time spent in
                // the loop, but they still ascend.
                var time = DateTimeOffset.UtcNow;
                time = time.AddMinutes(i * 15);
                
                var millis = time.ToUnixTimeMilliseconds();
                var tileProvider = new OverZoomTileProvider(new MeltevelRadarTileProvider(currentLayer, i, Activity.IsDarkTheme()));

                tiles.Add((millis, googleMap.AddTileOverlay(new TileOverlayOptions()
                                                                .InvokeTileProvider(tileProvider)
                                                                .InvokeFadeIn(true) // Fade in the tiles.
                                                                .Visible(false)
                                                                .InvokeTransparency(0.5f))));
            }

            MeltevelActivityBase?.HideBusyIndicator();

            return Task.CompletedTask;

        }

        /// <summary>
        /// Needs tiles filled and offset within 0..tiles.Count-1; otherwise the list indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void RefreshTile()
        {
            if (currentTile != null)
            {
                currentTile.Visible = false;

            }
            currentTile = tiles[offset].tileOverlay;
            currentTile.Visible = true;
        }

        /// <summary>
        /// Rebuilds the chart from weatherPlace. Series, annotations and behaviors are cleared
        /// first, so repeated calls for new places do not stack them.
        /// </summary>
        private void InitializeChart()
        {
            if (weatherPlace == null)
                return;

            chart?.Series?.Clear();
            chart?.Annotations?.Clear();
            chart?.Behaviors?.Clear();

            if (Activity?.IsDarkTheme() == true)
            {
                chart.SetBackgroundColor(Android.Graphics.Color.ParseColor("#30000000"));
                chart.Legend.LabelStyle.TextColor = Android.Graphics.Color.White;
            }
            else
            {
                chart.SetBackgroundColor(Android.Graphics.Color.ParseColor("#30FFFFFF"));
                chart.Legend.LabelStyle.TextColor = Android.Graphics.Color.Black;
            }

            var forecastChartType = GetForecastChartType();

            List<WeatherChartData> datas = new List<WeatherChartData>();
            // Short-range forecasts are sorted by date. Hourly forecasts keep their source order.
            if (forecastChartType == ForecastChartType.ShortRangeWeather)
            {
                datas = weatherPlace.ShortRangeForecasts?
                    .Select((Weather forecast) => forecast.ToChartData())
                    .OrderBy((WeatherChartData d) => d.Date)
                    .ToList();
            }
            else
            {
                datas = weatherPlace.HourlyForecasts?
                    .Select((Weather forecast) => forecast.ToChartData())
                    .ToList();
            }

            // The minimum is taken over all points before masking. Points from index 3 on are then
            // hidden, zeroed and set to that minimum, so their temperature line lies flat at the
            // bottom. With 10 points, indices 0 to 2 stay and 3 to 9 are masked.
            if (!isPremium && datas != null)
            {
                var minHourlyTemperature = datas.Min((WeatherChartData d) => d.Temperature);
                int pointIndex = 0;
                datas.ForEach((d) =>
                {
                    if (pointIndex > 2)
                    {
                        d.IsHidden = true;
                        d.PrecipitationProbability = 0;
                        d.Rain = 0;
                        d.Clouds = 0;
                        d.Temperature = minHourlyTemperature;
                    }
                    pointIndex++;
                });
            }

            if (datas == null)
                return;

            chart.Title.Visibility = ViewStates.Gone;

            // Screens under 4.9 inches get no legend, so series cannot be toggled there either.
            if (Activity != null && Activity.GetScreenInches() < 4.9)
            {
                chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Collapsed;
                chart.Legend.ToggleSeriesVisibility = false;
            }
            else
            {
                chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Visible;
                chart.Legend.ToggleSeriesVisibility = true;
            }

            // AutoScrollingDelta follows the chart type: 8 for weekly, 32 for hourly, and 2 for
            // every other type, which includes ShortRangeWeather.
            chart.PrimaryAxis = new DateTimeAxis()
            {
                IntervalType = DateTimeIntervalType.Hours,
                Visibility = Com.Syncfusion.Charts.Visibility.Visible,
                ShowMajorGridLines = false,
                ShowMinorGridLines = false,
                AutoScrollingDelta = forecastChartType switch
                {
                    ForecastChartType.WeeklyWesther => 8,
                    ForecastChartType.HourlyWeather => 24 + 8,
                    _ => 2
                },
                AutoScrollingMode = ChartAutoScrollingMode.Start,
                ShowTrackballInfo = true
            };

            var format = MeltevelActivityBase?.CurrentCulture?.DateTimeFormat?.ShortTimePattern;
            if (format != null)
            {
                // Removing the AM/PM designator turns a pattern such as "h:mm tt" into "h:mm" for
                // axis and trackball labels.
                format = format.Replace("tt", string.Empty).Trim();
                chart.PrimaryAxis.LabelStyle.LabelFormat = format;
                chart.PrimaryAxis.TrackballLabelStyle.LabelFormat = format;
            }

            // Fixed 0..120 range used by the probability series, which sets no YAxis of its own.
            chart.SecondaryAxis = new NumericalAxis
            {
                Minimum = 0,
                Maximum = 120,
                ShowMinorGridLines = false,
                ShowMajorGridLines = false,
                Visibility = Com.Syncfusion.Charts.Visibility.Collapsed,
            };

            // set precipitation series
            #region precip prob

            var probability = new SplineAreaSeries();
            probability.Color = Android.Graphics.Color.LightBlue;
            probability.ItemsSource = datas;
            probability.XBindingPath = "Date";
            probability.YBindingPath = "PrecipitationProbability";
            probability.DataMarker.ShowLabel = false;
            probability.Label = precipitationProbAbbreviation;
            probability.TooltipEnabled = false;
            probability.DataPointSelectionEnabled = false;

            chart.Series.Add(probability);
            #endregion


            #region precip temperature

            // Temperatures run from the minimum minus 2 to the maximum plus 5. For values 3..10
            // the axis spans 1..15. Masked points equal the minimum, so they do not widen it.
            var temperatureYAxis = new NumericalAxis
            {
                Minimum = datas.OrderBy(data => data.Temperature).First().Temperature - 2,
                Maximum = datas.OrderBy(data => data.Temperature).Last().Temperature + 5,
                Visibility = Com.Syncfusion.Charts.Visibility.Collapsed,
                ShowMajorGridLines = false,
                ShowMinorGridLines = false,
            };

            var temperatureSeries = new FastLineSeries();
            temperatureSeries.Color = Android.Graphics.Color.LightSalmon;
            temperatureSeries.ItemsSource = datas;
            temperatureSeries.XBindingPath = "Date";
            temperatureSeries.YBindingPath = "Temperature";
            temperatureSeries.YAxis = temperatureYAxis;
            temperatureSeries.DataMarker.ShowLabel = false;
            temperatureSeries.Label = temperatureAbbreviation;
            temperatureSeries.TooltipEnabled = false;
            temperatureSeries.DataPointSelectionEnabled = false;
            temperatureSeries.StrokeWidth = 1;

            chart.Series.Add(temperatureSeries);
            #endregion


            #region precip Intensity

            // Runs from the lowest rain value to the highest plus 1, so 0..2.5 gives 0..3.5. The
            // series starts collapsed.
            var rainYAxis = new NumericalAxis()
            {
                Minimum = datas.OrderBy(data => data.Rain).First().Rain,
                Maximum = datas.OrderBy(data => data.Rain).Last().Rain + 1,
                Visibility = Com.Syncfusion.Charts.Visibility.Collapsed,
                ShowMajorGridLines = false,
                ShowMinorGridLines = false,
            };
            var rainSeries = new SplineAreaSeries();
            rainSeries.Color = Android.Graphics.Color.ParseColor("#30000CBF");
            rainSeries.ItemsSource = datas;
            rainSeries.XBindingPath = "Date";
            rainSeries.YBindingPath = "Rain";
            rainSeries.DataMarker.ShowLabel = false;
            rainSeries.Label = precipitationIntensityAbbreviation;
            rainSeries.YAxis = rainYAxis;
            rainSeries.TooltipEnabled = false;
            rainSeries.ShowTrackballInfo = false;
            rainSeries.DataPointSelectionEnabled = false;
            rainSeries.StrokeWidth = 1;
            rainSeries.Visibility = Com.Syncfusion.Charts.Visibility.Collapsed;

            chart.Series.Add(rainSeries);

            #endregion

            // A tenth of the screen width, or null when no activity is attached; in that case the
            // thumb annotations are skipped.
            var space = this.Activity?.Resources?.DisplayMetrics?.WidthPixels / 10;
            
            chart.AddZoomPanBehavior();
            // For a touched point, the earliest tile whose local time is at or after the point's
            // date becomes current. Points at 14:20 with tiles at 14:05 and 14:20:01 pick the
            // second one. If no tile is late enough, the visible overlay stays.
            chart.AddTrackballBehavior((int dataIndex) =>
            {
                if (!isPremium && dataIndex > 2)
                {
                    ShowPopup();
                    return;
                }

                var data = datas.ElementAt(dataIndex);
                if (data != null)
                {
                    var tile = tiles.Where((tile) => DateTimeOffset.FromUnixTimeMilliseconds(tile.time).LocalDateTime >= data.Date).OrderBy((tile) => tile.time);
                    if (tile.Count() > 0)
                    {
                        // Tuple equality compares both fields, so IndexOf finds the same entry
                        // that was selected.
                        var index = tiles.IndexOf(tile.First());
                        offset = index;
                        RefreshTile();
                    }
                }
            });

            if (space.HasValue)
            {
                // The last argument is 4 for hourly charts and 1 otherwise.
                chart.AddThumbAnnotations(space.Value, datas, forecastChartType == ForecastChartType.HourlyWeather ? 4 : 1);
            }

            if (MeltevelActivityBase != null)
            {
                chart.AddNewDayAnnotations(datas, MeltevelActivityBase.CurrentCulture, includeYear: forecastChartType == ForecastChartType.HourlyWeather);
            }
        }

        private ForecastChartType GetForecastChartType()
        {
            switch (currentLayer)
            {
                case MapLayer.Radar:
                case MapLayer.Rain:
                case MapLayer.Cloud:
                    return ForecastChartType.ShortRangeWeather;
                default:
                    return ForecastChartType.WeeklyWesther;
            }
        }

        /// <summary>
        /// offset is reset before the rebuild, so RefreshTile indexes into the new list. The chart
        /// is built only for a place that loaded successfully.
        /// </summary>
        private async Task LoadPlaceInfos()
        {
            offset = 0;
            await AddTilesAsync();
            RefreshTile();

            if (weatherPlace != null && weatherPlace.Success)
            {
                InitializeChart();

                await Task.Delay(500);
            }
        }

        /// <summary>
        /// Waits for OnMapReady by polling every 500 ms. pollCount reaches 11 on the twelfth check,
        /// so the wait gives up after about 6 seconds and returns without loading anything.
        /// </summary>
        protected override async Task PlaceLoaded()
        {
            int pollCount = 0;
            while (googleMap == null)
            {
                await Task.Delay(500);
                if (pollCount > 10)
                {
                    break;
                }
                pollCount++;
            }

            if (googleMap == null)
                return;
                
            googleMap.Center(place.Location, zoom);
            placeMarker?.Remove();
            placeMarker = googleMap.AddMarker(place.Location);

            await LoadPlaceInfos();
        }

        private void ShowPopup()
        {
            // The flag stops repeated trackball moves from stacking dialogs. Either button resets
            // it.
            if (isSubscriptionPoppupOpen)
                return;

            isSubscriptionPoppupOpen = true;
            // The dialog cannot be cancelled, so it closes only through a button, and each button
            // clears the flag.
            new AlertDialog.Builder(Activity)
                       .SetTitle(Resource.String.VellaTec)
                       .SetMessage(Resource.String.taste_premium_text)
                       .SetCancelable(false)
                       .SetPositiveButton(Resource.String.premiumSubscription, (s, args) =>
                       {
                           isSubscriptionPoppupOpen = false;
                           // The positive button opens the subscription activity after clearing
                           // the flag.
                           Intent i = new Intent(this.Activity, typeof(SubsriptionActivity));
                           StartActivity(i);
                       })
                       .SetNegativeButton(Resource.String.text_close, (s, args) => { isSubscriptionPoppupOpen = false; })
                       .Show();
        }
        #endregion
    }
}
