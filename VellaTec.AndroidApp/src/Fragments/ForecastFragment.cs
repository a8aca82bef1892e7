/*
 * Draws a place's forecast as a Syncfusion chart with one tab per chart kind, and fills a
 * condition card for whichever point the trackball is on. OnCreateView wires the views and tab
 * events. The chart is built by InitializeChart, which runs when PlaceLoaded sees a successful
 * place and again on every tab selection that passes the premium check. Non-premium users may only
 * use the ShortRange tab, and points outside their allowed window are masked: hidden, with zeroed
 * values and a flat temperature. ShowCondition stores the masked flag of the last shown point, and
 * ConditionView_Click reads it to decide whether to open the subscription screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.CardView.Widget;
using Com.Syncfusion.Charts;
using Com.Syncfusion.Charts.Behaviors;
using VellaTec.AndroidApp.Activities;
using VellaTec.AndroidApp.Extensions;
using VellaTec.AndroidApp.Fragments;
using VellaTec.AndroidApp.Views;
using VellaTec.Client.Application.Model;
using Google.Android.Material.Tabs;
using Microsoft.AppCenter.Analytics;
using static Google.Android.Material.Tabs.TabLayout;

namespace VellaTec.AndroidApp.Fragments
{
    public class ForecastFragment : WeatherPlaceFragmentBase
    {
        protected override int ViewResourceId => Resource.Layout.fragment_forecast;
        TabLayout tabLayout;
        SfChart chart;
        CardView conditionView;
        /// <summary>
        /// Kind of chart currently drawn. Its integer value doubles as the tab index, so tab order
        /// in the layout must match the enum. It keeps the enum's zero value until a tab selection
        /// or the non-premium branch below sets it.
        /// </summary>
        ForecastChartType chartType;
        /// <summary>
        /// Set by ShowCondition from the point under the trackball and read by ConditionView_Click.
        /// </summary>
        bool isConditionHidden;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            Analytics.TrackEvent("Load ForecastActivity");
            chart = view.FindViewById<SfChart>(Resource.Id.chartControl);
            conditionView = view.FindViewById<CardView>(Resource.Id.conditionView);
            conditionView.Click += ConditionView_Click;
            tabLayout = view.FindViewById<TabLayout>(Resource.Id.tabLayout);
            tabLayout.TabGravity = TabLayout.GravityFill;
            // Forces the ShortRange tab before the handlers are attached below, so this selection
            // raises no TabSelected and shows no subscription dialog.
            if (!isPremium)
            {
                chartType = ForecastChartType.ShortRange;
                tabLayout.GetTabAt((int)ForecastChartType.ShortRange).Select();
            }
            tabLayout.TabSelected += TabLayout_TabSelected;
            // Reselection is handled too, so tapping the active tab rebuilds the chart, or shows
            // the dialog again for a locked tab.
            tabLayout.TabReselected += TabLayout_TabReselected;
            
            InitializePlace();
            return view;
        }

        private void TabLayout_TabReselected(object sender, TabReselectedEventArgs e)
        {
            // Tab position is cast straight to the enum.
            var chartType = (ForecastChartType)e.Tab.Position;
            TabLayout_SelectionChanged(chartType);
        }

        private void TabLayout_TabSelected(object sender, TabSelectedEventArgs e)
        {
            var chartType = (ForecastChartType)e.Tab.Position;
            TabLayout_SelectionChanged(chartType);
        }

        /// <summary>
        /// Gatekeeper for every tab change: it either rejects the tab or stores the new kind and
        /// rebuilds the chart.
        /// </summary>
        private void TabLayout_SelectionChanged(ForecastChartType chartType)
        {
            if (!isPremium && chartType != ForecastChartType.ShortRange)
            {
                // Selecting the ShortRange tab again raises TabSelected, and that call passes this
                // check and redraws the short-range chart before the dialog appears.
                tabLayout.GetTabAt((int)ForecastChartType.ShortRange).Select();
                // The dialog cannot be dismissed with Back. The positive button opens the
                // subscription screen, and the negative button only closes it.
                new AlertDialog.Builder(Activity)
                    .SetTitle(Resource.String.warning)
                    .SetMessage(Resource.String.upToDateData)
                    .SetCancelable(false)
                    .SetPositiveButton(Resource.String.subscribe, (s, args) =>
                    {
                        var intent = new Intent(Activity, typeof(SubsriptionActivity));
                        StartActivity(intent);
                    })
                    .SetNegativeButton(Resource.String.cancel, (s, args) =>
                    {
                    })
                    .Show();
                // Leaves this.chartType unchanged, so the rejected kind is never drawn.
                return;
            }
            // The indicator wraps a synchronous rebuild. It is skipped when the host activity does
            // not implement IMeltevelActivity.
            MeltevelActivityBase?.ShowBusyIndicator();
            this.chartType = chartType;
            InitializeChart();
            MeltevelActivityBase?.HideBusyIndicator();
        }

        private void InitializeChart()
        {
            // Tabs can change before the place has loaded; the chart stays as it is until
            // PlaceLoaded calls this again.
            if (weatherPlace == null)
                return;
            // Each rebuild starts from empty, so series, annotations and behaviors from an earlier
            // call do not pile up.
            chart.Series?.Clear();
            chart.Annotations?.Clear();
            chart.Behaviors?.Clear();
            // Only an explicit true counts, so a detached fragment (null Activity) gets the light
            // colors.
            if (Activity?.IsDarkTheme() == true)
            {
                chart.SetBackgroundColor(Android.Graphics.Color.Black);
                chart.Legend.LabelStyle.TextColor = Android.Graphics.Color.White;
            }
            else
            {
                chart.SetBackgroundColor(Android.Graphics.Color.White);
                chart.Legend.LabelStyle.TextColor = Android.Graphics.Color.Black;
            }
            var datas = new List<WeatherChartData>();

            switch (chartType)
            {
                case ForecastChartType.Detailed:
                    // Non-subscribers see only the next 12 hours. Later points are zeroed, and
                    // their temperature is pinned to the minimum so the line stays flat at the
                    // bottom. Min needs at least one forecast, so a place without any skips this.
                    datas = weatherPlace.HourlyForecasts?.Select((forecast) => { return forecast.ToChartData(); })?.ToList();
                    if (!isPremium && datas?.Count > 0)
                    {
                        int minDailyTemperature = datas.Min(d => d.Temperature);
                        datas.ForEach(d =>
                        {
                            if (d.Date > DateTime.Now.AddHours(12))
                            {
                                d.IsHidden = true;
                                d.PrecipitationProbability = 0;
                                d.Rain = 0;
                                d.Clouds = 0;
                                d.Temperature = minDailyTemperature;
                            }
                        });
                    }
                    break;
                // Hourly forecasts dated up to three days ahead. Non-subscribers see only the next
                // four hours; later points are masked as in the Detailed case.
                case ForecastChartType.ShortRange:
                    datas = weatherPlace.HourlyForecasts?
                        .Select((forecast) => { return forecast.ToChartData(); })?
                        .Where((forecast) => { return forecast.Date <= DateTimeOffset.UtcNow.AddDays(3); })
                        .ToList();
                    if (!isPremium && datas?.Count > 0)
                    {
                        // Pinned to the minimum of the three-day window: with temperatures from 5
                        // to 12, every masked point is drawn at 5.
                        int minHourlyTemperature = datas.Min(d => d.Temperature);
                        datas.ForEach(d =>
                        {
                            if (d.Date > DateTime.Now.AddHours(4))
                            {
                                d.IsHidden = true;
                                d.PrecipitationProbability = 0;
                                d.Rain = 0;
                                d.Clouds = 0;
                                d.Temperature = minHourlyTemperature;
                            }
                        });
                    }
                    break;
                case ForecastChartType.Long:
                    // Long uses the place's ShortRangeForecasts list instead of the hourly one.
                    // For non-subscribers every point is masked, not only later ones, so the whole
                    // line lies flat at the minimum.
                    datas = weatherPlace.ShortRangeForecasts?.Select((forecast) => { return forecast.ToChartData(); })?.ToList();
                    if (!isPremium && datas?.Count > 0)
                    {
                        int minShortRangeTemperature = datas.Min(d => d.Temperature);
                        datas.ForEach(d =>
                        {
                            d.IsHidden = true;
                            d.PrecipitationProbability = 0;
                            d.Rain = 0;
                            d.Clouds = 0;
                            d.Temperature = minShortRangeTemperature;
                        });
                    }
                    break;
            }

            // A null source list leaves the chart cleared and empty.
            if (datas == null)
                return;
            // The X axis opens scrolled to its start with an AutoScrollingDelta window of 24 + 8 =
            // 32 for Detailed, 2 * 4 = 8 for ShortRange and 2 for Long.
            chart.Title.Visibility = ViewStates.Gone;
            // Below 4.9 inches the legend is hidden and cannot toggle series, so the collapsed
            // clouds and rain series stay hidden. With no Activity the legend is shown.
            if (Activity != null && Activity.GetScreenInches() < 4.9)
            {
                chart.Legend.Visibility = Visibility.Collapsed;
                chart.Legend.ToggleSeriesVisibility = false;
            }
            else
            {
                chart.Legend.Visibility = Visibility.Visible;
                chart.Legend.ToggleSeriesVisibility = true;
            }
            // X axis
            chart.PrimaryAxis = new DateTimeAxis
            {
                IntervalType = DateTimeIntervalType.Hours,
                Visibility = Visibility.Visible,
                ShowMajorGridLines = false,
                ShowMinorGridLines = false,
                AutoScrollingDelta = (chartType == ForecastChartType.Detailed ? 24 + 8 : (chartType == ForecastChartType.ShortRange ? 2 * 4 : 2)),
                AutoScrollingMode = ChartAutoScrollingMode.Start,
                ShowTrackballInfo = true
            };
            // The culture's short time pattern with the "tt" AM/PM designator removed and trimmed,
            // e.g. "h:mm tt" becomes "h:mm". It is applied to both the axis labels and the
            // trackball label. Without a culture both keep their default format.
            var hourMinuteFormat = MeltevelActivityBase?.CurrentCulture?.DateTimeFormat?.ShortTimePattern;
            if (hourMinuteFormat != null)
            {
                hourMinuteFormat = hourMinuteFormat.Replace("tt", string.Empty).Trim();
                chart.PrimaryAxis.LabelStyle.LabelFormat = hourMinuteFormat;
                chart.PrimaryAxis.TrackballLabelStyle.LabelFormat = hourMinuteFormat;
            }
            // Y  axis
            chart.SecondaryAxis = new NumericalAxis
            {
                Minimum = 0,
                Maximum = 120,
                ShowMinorGridLines = false,
                ShowMajorGridLines = false,
                Visibility = Visibility.Collapsed
            };
            // Precipitation probability is plotted against the fixed 0–120 secondary axis defined
            // above.
            var probabilitySeries = new SplineAreaSeries()
            {
                Color = Android.Graphics.Color.LightBlue,
                ItemsSource = datas,
                XBindingPath = "Date",
                YBindingPath = "PrecipitationProbability",
                DataMarker =
                {
                    ShowLabel = false
                },
                Label = precipitationProbAbbreviation,
                TooltipEnabled = false,
                DataPointSelectionEnabled = false
            };
            chart.Series.Add(probabilitySeries);
            // Temperature has its own hidden axis from min − 2 to max + 5. For example,
            // temperatures from 3 to 14 give an axis from 1 to 19, so masked points pinned at 3
            // sit just above the bottom.
            var temperatureSeries = new FastLineSeries()
            {
                Color = Android.Graphics.Color.LightSalmon,
                ItemsSource = datas,
                XBindingPath = "Date",
                YBindingPath = "Temperature",
                DataMarker =
                {
                    ShowLabel = false
                },
                Label = temperatureAbbreviation,
                TooltipEnabled = false,
                DataPointSelectionEnabled = false,
                StrokeWidth = 1,
                YAxis = new NumericalAxis
                {
                    Minimum = datas.OrderBy(data => data.Temperature).First().Temperature - 2,
                    Maximum = datas.OrderBy(data => data.Temperature).Last().Temperature + 5,
                    Visibility = Visibility.Collapsed,
                    ShowMajorGridLines = false,
                    ShowMinorGridLines = false
                }
            };
            chart.Series.Add(temperatureSeries);
            // Clouds and rain start collapsed and can be shown only through the legend toggle.
            var cloudsSeries = new SplineAreaSeries()
            {
                Color = Android.Graphics.Color.ParseColor("#30C0C0C0"),
                ItemsSource = datas,
                XBindingPath = "Date",
                YBindingPath = "Clouds",
                DataMarker =
                {
                    ShowLabel = false
                },
                Label = cloudAbbreviation,
                TooltipEnabled = false,
                DataPointSelectionEnabled = false,
                StrokeWidth = 1,
                ShowTrackballInfo = false,
                Visibility = Visibility.Collapsed
            };
            chart.Series.Add(cloudsSeries);
            // Rain has its own axis from its minimum to max + 1. When every value is zero, as with
            // fully masked data, this still gives a 0 to 1 range.
            var rainSeries = new SplineAreaSeries()
            {
                Color = Android.Graphics.Color.ParseColor("#30000CBF"),
                ItemsSource = datas,
                XBindingPath = "Date",
                YBindingPath = "Rain",
                DataMarker =
                {
                    ShowLabel = false
                },
                Label = precipitationIntensityAbbreviation,
                TooltipEnabled = false,
                ShowTrackballInfo = false,
                DataPointSelectionEnabled = false,
                StrokeWidth = 1,
                YAxis = new NumericalAxis
                {
                    Minimum = datas.OrderBy(data => data.Rain).First().Rain,
                    Maximum = datas.OrderBy(data => data.Rain).Last().Rain + 1,
                    Visibility = Visibility.Collapsed,
                    ShowMajorGridLines = false,
                    ShowMinorGridLines = false
                },
                Visibility = Visibility.Collapsed
            };
            chart.Series.Add(rainSeries);

            // Thumbnail width is a ninth of the screen width in pixels. The result is null, and no
            // thumbnails are added, when the Activity, its resources or its display metrics are
            // null.
            var width = Activity?.Resources?.DisplayMetrics?.WidthPixels / 9;
            if (width != null)
                chart.AddThumbAnnotations((int)width, datas, chartType == ForecastChartType.Detailed ? 4 : 1);
            // Day-change annotations need the host's culture, so they are skipped without an
            // IMeltevelActivity host.
            if (MeltevelActivityBase != null)
                chart.AddNewDayAnnotations(datas, MeltevelActivityBase.CurrentCulture, isPremium, chartType == ForecastChartType.Detailed);
            chart.AddZoomPanBehavior();
            // The trackball reports an index into datas, the same list every series binds to, so
            // the index maps straight to the point. Its masked flag travels with it so the card
            // can show the hidden state.
            chart.AddTrackballBehavior((dataIndex) =>
            {
                var w = datas.ElementAt(dataIndex);
                if (w != null)
                    ShowCondition(w.ToWeather(), w.IsHidden);
            });
        }

        private void ShowCondition(Weather forecast, bool isHidden)
        {
            if (conditionView == null)
                return;
            // Remembered so that a tap on the card opens the subscription screen only while a
            // masked point is displayed.
            isConditionHidden = isHidden;
            WeatherConditionView.BuildWeatherConditionView(conditionView,
                                     Activity,
                                     place.Name,
                                     WayMode.Forecast,
                                     forecast.Date,
                                     forecast,
                                     weatherPlace.Units,
                                     MeltevelActivityBase != null ? MeltevelActivityBase.CurrentCulture : ContextExtensions.GetCurrentCulture(MeltevelApp.CurrentContext.Resources),
                                     true, isHidden);
        }

        private void ConditionView_Click(object sender, EventArgs e)
        {
            // Only a masked point leads anywhere; a tap on a visible point's card does nothing.
            if (isConditionHidden)
            {
                var intent = new Intent(Activity, typeof(SubsriptionActivity));
                StartActivity(intent);
            }
        }

        protected override Task PlaceLoaded()
        {
            // A failed or missing place leaves the chart untouched. The work is synchronous, so an
            // already completed task is returned.
            if (weatherPlace != null && weatherPlace.Success)
            {
                InitializeChart();
            }
            return Task.CompletedTask;
        }
    }
}
