/*
 * Shows one occurrence of a way: a Google map with weather and wind markers for each step, a
 * weather chart, and buttons to edit, share, navigate, delete or unfollow. OnCreate builds the
 * views and asks for the map, and OnMapReady then loads the occurrence and draws everything. The
 * chart trackball and the map markers share currentOffsetInMinutes: moving the trackball sets it,
 * and RefreshScreen then redraws every marker for that forecast offset. Popups are tracked in one
 * field so that only one is open at a time and Back can close it. Server commands show the busy
 * indicator, and on success they return to MainActivity as a fresh task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.AppCompat.Content.Res;
using AndroidX.Core.Content;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Com.Syncfusion.Charts;
using VellaTec.AndroidApp.Extensions;
using VellaTec.AndroidApp.Fragments;
using VellaTec.AndroidApp.Views;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Extensions;
using Google.Android.Material.Button;
using Google.Android.Material.FloatingActionButton;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// Portrait-only activity. The map callback gives OnMapReady, and the snapshot callback gives
    /// OnSnapshotReady, which is used for sharing.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class OccurrenceActivity : ActivityBase, IOnMapReadyCallback, GoogleMap.ISnapshotReadyCallback
    {
        /// <summary>
        /// Stays null until OnMapReady has loaded the occurrence, which is why the layer picker
        /// callback uses a null-conditional call.
        /// </summary>
        GoogleMap googleMap;
        /// <summary>
        /// Loaded in InitializeDatas and replaced in UpdateOccurrenceDate; nearly every handler
        /// reads it.
        /// </summary>
        WayOccurrenceDetails occurrence;

        /// <summary>
        /// Root layout, also used as the anchor that popups are shown over.
        /// </summary>
        RelativeLayout view;

        /// <summary>
        /// Read from the launching intent; it is 0 when the extra is missing.
        /// </summary>
        public int OccurrenceID { get; set; }
        public int PartitionID { get; set; }
        /// <summary>
        /// Selects which forecast entry each step shows. It starts at 0 and is changed by the chart
        /// trackball.
        /// </summary>
        int currentOffsetInMinutes = 0;

        /// <summary>
        /// Every marker on the map, weather and wind alike, so that ClearMarkers can remove them
        /// all before a redraw.
        /// </summary>
        readonly List<Marker> markers;
        /// <summary>
        /// Only weather markers, keyed by map marker Id. Wind markers are not added here, so
        /// tapping one opens no popup.
        /// </summary>
        readonly Dictionary<string, Weather> weatherMarkers;

        TextView title;
        ImageView titleImage;
        PopupWindow popupWindow;

        SfChart chart;

        FloatingActionButton editButton;
        FloatingActionButton friendsButton;
        ImageView gMapsButton;
        ImageView infoButton;
        FloatingActionButton deleteButton;

        /// <summary>
        /// Creates both marker collections up front, so ClearMarkers and RefreshScreen can use them
        /// without null checks.
        /// </summary>
        public OccurrenceActivity() : base()
        {
            markers = new List<Marker>();
            weatherMarkers = new Dictionary<string, Weather>();
        }

        /// <summary>
        /// Wires the UI only. Data loading waits for the map, so the busy indicator shown here is
        /// hidden in OnMapReady's finally block.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Analytics.TrackEvent("Load OccurrenceActivity");

            SetContentView(Resource.Layout.occurrence_layout);

            ShowBusyIndicator();

            var mapFragment = (SupportMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.occurrenceMap);
            // The map arrives later through OnMapReady, which is where the occurrence is fetched
            // and drawn.
            mapFragment.GetMapAsync(this);

            OccurrenceID = Intent.GetIntExtra("OccurrenceID", 0);
            PartitionID = Intent.GetIntExtra("PartitionID", 0);

            view = FindViewById<RelativeLayout>(Resource.Id.occurenceView);

            title = FindViewById<TextView>(Resource.Id.occurrenceTitle);
            titleImage = FindViewById<ImageView>(Resource.Id.occurrenceTitleImage);

            chart = view.FindViewById<SfChart>(Resource.Id.occurrenceChart);
            // The chart gets a quarter of the screen height; for example, a 2400 px tall display
            // gives 600 px.
            chart.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, Resources.DisplayMetrics.HeightPixels / 4);

            editButton = view.FindViewById<Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.occurrenceEditButton);
            editButton.Alpha = 0.75f;
            editButton.Click += EditButton_Click;

            friendsButton = view.FindViewById<FloatingActionButton>(Resource.Id.occurrenceFriendsButton);
            friendsButton.Alpha = 0.75f;
            friendsButton.Click += FriendsButton_Click;

            deleteButton = view.FindViewById<FloatingActionButton>(Resource.Id.occurenceDeleteButton);
            deleteButton.Alpha = 0.75f;
            deleteButton.Click += DeleteButton_Click;

            gMapsButton = view.FindViewById<ImageView>(Resource.Id.occurrenceGmapsButton);
            gMapsButton.Click += GMapsButton_Click;

            infoButton = view.FindViewById<ImageView>(Resource.Id.occureneInfoButton);
            infoButton.Click += InfoButton_Click;

            var shareButton = view.FindViewById<ImageView>(Resource.Id.occurrenceShareButton);
            shareButton.Click += ShareButton_Click;

            var layerButton = FindViewById<FloatingActionButton>(Resource.Id.layerButton);
            // The picker gets a callback that reapplies the layer to the current map, if there is
            // one yet.
            layerButton.Click += (s, e) =>
            {
                new LayerMapPickerFragment(isPremium, () => this.googleMap?.ApplyCustomLayer(isPremium)).Show(SupportFragmentManager, LayerMapPickerFragment.TAG);
            };
        }

        /// <summary>
        /// Fetches the occurrence by id and partition. On failure it opens MainActivity as a new
        /// task with the back stack cleared and returns false, so the caller stops.
        /// </summary>
        async Task<bool> InitializeDatas()
        {
            occurrence = await VellaTecApplication.Current.ExecuteCommandAsync(new GetOccurrenceCommand(OccurrenceID, PartitionID));
            if (!occurrence.Success)
            {
                var intent = new Intent(this, typeof(MainActivity));
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);

                return false;
            }

            return true;
        }

        /// <summary>
        /// async void because it is a platform callback. The finally block hides the indicator from
        /// OnCreate on every path, including the early return when loading fails.
        /// </summary>
        public async void OnMapReady(GoogleMap googleMap)
        {
            try
            {
                if (!await InitializeDatas())
                    return;

                // Built before the map field is set; the chart does not depend on the map to draw
                // its series.
                InitializeChart();

                this.googleMap = googleMap;

                this.googleMap.Setup(false);
                this.googleMap.ApplyCustomLayer(isPremium);
                this.googleMap.DisplayRide(occurrence.Way, true, false);

                this.googleMap.MarkerClick += GoogleMap_MarkerClick;

                // Only the owner can edit or manage friends. The delete button stays visible for
                // everyone, because for non-owners it becomes unfollow.
                if (occurrence.IsOwner)
                {
                    editButton.Visibility = ViewStates.Visible;
                    friendsButton.Visibility = ViewStates.Visible;
                }
                else
                {
                    editButton.Visibility = ViewStates.Gone;
                    friendsButton.Visibility = ViewStates.Gone;
                }

                title.Text = occurrence.WayName;
                titleImage.SetWayModeMenuImage(occurrence.WayMode);

                // Navigation to the end point is offered only for one-way ways; a roundtrip has no
                // single destination.
                gMapsButton.Visibility = occurrence.Way.Type == WayType.OneWay ? ViewStates.Visible : ViewStates.Gone;
                deleteButton.Visibility = ViewStates.Visible;

                RefreshScreen();
            }
            finally
            {
                HideBusyIndicator();
            }
        }

        /// <summary>
        /// Unknown Ids, such as those of wind markers, are ignored inside ShowWeatherPopup.
        /// </summary>
        void GoogleMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
			ShowWeatherPopup(e.Marker.Id);
		}

        /// <summary>
        /// Removes markers from the map and empties both collections, so stale Ids cannot open an
        /// old popup.
        /// </summary>
        void ClearMarkers()
        {
            foreach (var m in markers)
				m.Remove();

            markers.Clear();
            weatherMarkers.Clear();
		}

        /// <summary>
        /// Redraws all markers for currentOffsetInMinutes. It runs on load, after a date update and
        /// on every trackball move, so it first clears the popup and the old markers.
        /// </summary>
        void RefreshScreen()
        {
            ClosePopup();

            ClearMarkers();

            int index = 0;
            double distanceBeforeAddMarker = 0d;

            // A step with no forecast at the current offset gets no markers at all and adds
            // nothing to the wind spacing, but it still advances index.
            foreach (var step in occurrence.Steps)
            {
                // SingleOrDefault throws if a step has two forecasts with the same offset; it
                // returns null when there is none.
                var currentWeather = step.WeatherCollection.SingleOrDefault(w => w.OffsetInMinutes == currentOffsetInMinutes);

                if (currentWeather != null)
                {
                    string timeText = null;
                    // A time label is shown only on one-way ways, where each step is reached at a
                    // different time.
                    if (occurrence.Way.Type == WayType.OneWay)
                        timeText = currentWeather.Date.ToTimeStringLocal(this.CurrentCulture);

                    string windText = null;
                    // The wind label shows a range only when there is a real gust above the base
                    // wind. Values are truncated, so wind 12.7 with gust 20.3 gives "12 - 20", and
                    // wind 12.7 with gust 0 gives "12".
                    if (currentWeather.WindGust > 0 && currentWeather.WindGust > currentWeather.Wind)
                        windText = $"{(int)currentWeather.Wind} - {(int)currentWeather.WindGust}";
                    else
                        windText = $"{(int)currentWeather.Wind}";

                    var marker = new MarkerOptions();
                    marker.SetPosition(new LatLng(step.Location.Latitude, step.Location.Longitude));
                    var weatherBitmapResourceId = currentWeather.Condition.GetWeatherImageRessourceId(false);
                    marker.SetIcon(GetWeatherBitmap(weatherBitmapResourceId, timeText));

                    var googleMapMarker = googleMap.AddMarker(marker);

                    markers.Add(googleMapMarker);
                    // The map-assigned Id is the key that GoogleMap_MarkerClick later uses to find
                    // this forecast.
                    weatherMarkers.Add(googleMapMarker.Id, currentWeather);

                    // Wind markers go only on the first step of a roundtrip, or on every step but
                    // the last of a one-way way. They are then thinned further by
                    // distanceBeforeAddMarker.
                    if ((occurrence.Way.Type == WayType.Roundtrip && index == 0) ||
                        (occurrence.Way.Type == WayType.OneWay && index != (occurrence.Steps.Count - 1)))
                    {
                        // A wind marker is added only while the running distance is at zero. For
                        // example, with step distances of 100, 60 and 80 m, step 0 gets one (the
                        // sum becomes 100), step 1 does not (the sum reaches 160 and resets), and
                        // step 2 gets one.
                        if (distanceBeforeAddMarker == 0)
                        {
                            double circleRadius = 0d;

                            // The wind marker is offset from the weather marker so the two do not
                            // overlap, and the offset grows with the way's length. For example, a
                            // 3000 m one-way way gives 250, and any roundtrip gives 500.
                            if (occurrence.Way.Type == WayType.Roundtrip)
                            {
                                circleRadius = 500;
                            }
                            else
                            {
                                if (occurrence.Way.Distance.MetricValue < 2000)
                                    circleRadius = 25;
                                else if (occurrence.Way.Distance.MetricValue < 4000)
                                    circleRadius = 250;
                                else if (occurrence.Way.Distance.MetricValue < 5000)
                                    circleRadius = 350;
                                else
                                    circleRadius = 500;
                            }

                            var windMarker = new MarkerOptions();
                            // The point lies west of the step at circleRadius, which sits beside
                            // the weather icon.
                            var windPoint = step.Location.GetPointFromCircle(circleRadius, Bearing.West);
                            
                            windMarker.SetPosition(new LatLng(windPoint.Latitude, windPoint.Longitude));
                            windMarker.SetIcon(GetWeatherBitmap(Resource.Drawable.windmeteoicon, windText));
                            // The arrow icon is rotated by the forecast wind direction.
                            windMarker.SetRotation(currentWeather.GetWindDirection());

                            var windGoogleMapMarker = googleMap.AddMarker(windMarker);

                            markers.Add(windGoogleMapMarker);
                        }

                        // A step with no distance adds 0, so a sum at zero stays there and the next
                        // step still gets a wind marker.
                        distanceBeforeAddMarker += step.Distance?.MetricValue ?? 0d;
                        // Once at least 150 has built up since the last wind marker, the sum
                        // resets so the next eligible step gets one.
                        if (distanceBeforeAddMarker >= 150)
                            distanceBeforeAddMarker = 0d;
                    }
                }

                // Counted for every step, so the first-step and last-step checks refer to
                // positions in occurrence.Steps.
                index++;
            }
        }

		/// <summary>
		/// Rebuilds the chart from the occurrence's forecasts. Any exception is caught and sent to
		/// Analytics along with how far setup got, so the screen still opens without a chart.
		/// </summary>
		void InitializeChart()
        {
            List<WeatherChartData> datas;
            bool stepGetDatas = false;
            bool stepInitializeSeries = false;

            try
            {
                //GET DATAS
                datas = occurrence.WeatherCollection.Select(w => w.ToChartData()).ToList();

                //CLEAR
                chart.Series.Clear();
                // The chart is rebuilt after a date update, so old series, annotations and
                // behaviors are cleared first.
                chart.Annotations.Clear();
                chart.Behaviors.Clear();

                if (this.IsDarkTheme())
                {
                    chart.SetBackgroundColor(Color.ParseColor("#30000000"));
                }
                else
                {
                    chart.SetBackgroundColor(Color.ParseColor("#30FFFFFF"));
                }
                // Marks that the data and the clearing step succeeded, for the error report in the
                // catch block.
                stepGetDatas = true;

                //LEGEND
                chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Visible;
                // The legend can toggle series, which is how the hidden cloud and rain series can
                // be shown.
                chart.Legend.ToggleSeriesVisibility = true;

                //DATETIME
                chart.PrimaryAxis = new DateTimeAxis()
                {
                    IntervalType = DateTimeIntervalType.Minutes
                };
                chart.PrimaryAxis.Visibility = Com.Syncfusion.Charts.Visibility.Visible;
                chart.PrimaryAxis.ShowMajorGridLines = false;
                ((DateTimeAxis)chart.PrimaryAxis).ShowMinorGridLines = false;
                // Shows a 135-minute window starting at the first point; the rest is reached by
                // panning.
                chart.PrimaryAxis.AutoScrollingDelta = 135;
                ((DateTimeAxis)chart.PrimaryAxis).AutoScrollingDeltaType = DateTimeDeltaType.Minutes;
                ((DateTimeAxis)chart.PrimaryAxis).AutoScrollingMode = ChartAutoScrollingMode.Start;
                chart.PrimaryAxis.ShowTrackballInfo = true;

                string timeFormat = this.CurrentCulture.DateTimeFormat.ShortTimePattern;
                // Removes the AM/PM marker to keep labels short; for example, "h:mm tt" becomes
                // "h:mm".
                timeFormat = timeFormat.Replace("tt", string.Empty).Trim(); //remove am/pm

                chart.PrimaryAxis.LabelStyle.LabelFormat = timeFormat;
                chart.PrimaryAxis.TrackballLabelStyle.LabelFormat = timeFormat;

                //INIT NUMERICAL RANGE PERCENTAGES
                chart.SecondaryAxis = new NumericalAxis()
                {
                    Minimum = 0,
                    Maximum = 120,
                };
                chart.SecondaryAxis.ShowMinorGridLines = false;
                chart.SecondaryAxis.ShowMajorGridLines = false;
                chart.SecondaryAxis.Visibility = Com.Syncfusion.Charts.Visibility.Gone;

                //BUILD PERCIPITATION
                chart.Series.Add(new SplineAreaSeries
                {
                    Color = Color.LightBlue,
                    ItemsSource = datas,
                    XBindingPath = "Date",
                    YBindingPath = "PrecipitationProbability",
                    DataMarker =
                    {
                        ShowLabel = false,
                    },
                    Label = "Precipitation",
                    TooltipEnabled = false,
                    DataPointSelectionEnabled = false,
                    ShowTrackballInfo = true
                });

                //BUILD TEMPERATURE
                var currentWeatherIndex = datas.FindIndex(d => d.OffsetInMinutes == 0);
                // The temperature line has its own hidden axis, padded 2 below the minimum and 5
                // above the maximum; for example, temperatures from 8 to 15 give an axis from 6 to
                // 20. First and Last throw on an empty list, which lands in the catch block.
                chart.Series.Add(new FastLineSeries
                {
                    Name = "Temperature",
                    Color = Color.LightSalmon,
                    ItemsSource = datas,
                    XBindingPath = "Date",
                    YBindingPath = "Temperature",
                    YAxis = new NumericalAxis()
                    {
                        Minimum = datas.OrderBy(data => data.Temperature).First().Temperature - 2,
                        Maximum = datas.OrderBy(data => data.Temperature).Last().Temperature + 5,
                        Visibility = Com.Syncfusion.Charts.Visibility.Gone,
                        ShowMajorGridLines = false,
                        ShowMinorGridLines = false,
                    },
                    DataMarker =
                    {
                        ShowLabel = false,
                    },
                    Label = "Temperature",
                    TooltipEnabled = false,
                    DataPointSelectionEnabled = false,
                    SelectedDataPointIndex = currentWeatherIndex,
                    ShowTrackballInfo = true
                });

                //BUILD CLOUDS
                chart.Series.Add(new SplineAreaSeries
                {
                    Color = Color.ParseColor("#30C0C0C0"),
                    ItemsSource = datas,
                    XBindingPath = "Date",
                    YBindingPath = "Clouds",
                    DataMarker =
                    {
                        ShowLabel = false,
                    },
                    Label = this.Resources.GetString(Resource.String.ClodsThreshold),
                    TooltipEnabled = false,
                    DataPointSelectionEnabled = false,
                    StrokeWidth = 1,
                    ShowTrackballInfo = false,
                    Visibility = Com.Syncfusion.Charts.Visibility.Gone
                });

                //BUILD RAIN
                chart.Series.Add(new SplineAreaSeries
                {
                    Color = Color.ParseColor("#30000CBF"),
                    ItemsSource = datas,
                    XBindingPath = "Date",
                    YBindingPath = "Rain",
                    YAxis = new NumericalAxis()
                    {
                        Minimum = datas.OrderBy(data => data.Rain).First().Rain,
                        Maximum = datas.OrderBy(data => data.Rain).Last().Rain + 1,
                        Visibility = Com.Syncfusion.Charts.Visibility.Gone,
                        ShowMajorGridLines = false,
                        ShowMinorGridLines = false,
                    },
                    DataMarker =
                    {
                        ShowLabel = false,
                    },
                    Label = this.Resources.GetString(Resource.String.RainThreshold),
                    TooltipEnabled = false,
                    ShowTrackballInfo = false,
                    DataPointSelectionEnabled = false,
                    StrokeWidth = 1,
                    Visibility = Com.Syncfusion.Charts.Visibility.Gone
                });

                // All series were built, which narrows down where a later failure happened in the
                // error report.
                stepInitializeSeries = true;

                // Space kept for the thumb annotations: one fifteenth of the screen width, for
                // example 72 px on a 1080 px screen.
                int annotationMargin = Resources.DisplayMetrics.WidthPixels / 15;

                chart.AddZoomPanBehavior();
                // Links the chart to the map: each trackball move stores that point's offset and
                // redraws the markers for it. ElementAt throws if the index is outside datas.
                chart.AddTrackballBehavior(dataIndex =>
                {
                    var data = datas.ElementAt(dataIndex);

                    if (data != null)
                    {
                        this.currentOffsetInMinutes = data.OffsetInMinutes.Value;
                        this.RefreshScreen();
                    }
                }, occurrence.Way.Type == WayType.Roundtrip);
                // Marks the departure time, converted to local time, on the time axis.
                chart.AddDepartureAnnotation(occurrence.OccurrenceDate.ToLocalTime().DateTime, this.CurrentCulture);
                chart.AddThumbAnnotations(annotationMargin, datas, 1, true);
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>()
                {
                    { "ErrorMessage", ex.Message },
                    { "ErrorStack", ex.StackTrace },
                    { "OccurrenceNull", (occurrence == null).ToString() },
                    { "ChartNull", (chart == null).ToString() },
                    { "stepGetDatas", stepGetDatas.ToString() },
                    { "stepInitializeSeries", stepInitializeSeries.ToString() },
                };

                // Failures are only recorded as an analytics event; they are not rethrown.
                Analytics.TrackEvent("Error Occurrence", properties);
            }
        }

        /// <summary>
        /// Back first closes an open popup. Only when no popup is open does it leave the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            if (popupWindow != null)
            {
                ClosePopup();
            }
            else
                base.OnBackPressed();
        }

        #region click
        /// <summary>
        /// Opens the forecast details for a tapped weather marker. Any Id not in weatherMarkers,
        /// including wind markers, is ignored.
        /// </summary>
        void ShowWeatherPopup(string markerId)
        {
            if (!weatherMarkers.ContainsKey(markerId))
                return;

            ClosePopup();

			Weather weather = weatherMarkers[markerId];

			var view = LayoutInflater.Inflate(Resource.Layout.poppup_weather_condition, null);
            // Fills the inflated popup view with this forecast, using the way's mode, the
            // occurrence units and the current culture.
            WeatherConditionView.BuildWeatherConditionView(view, this, string.Empty, occurrence.Way.Mode, weather.Date, weather, occurrence.Units, CurrentCulture, false, false, null, true);

            ShowPoppup(view);
        }

        /// <summary>
        /// Fetches the way and then its owner's account one after the other, because the account
        /// request needs the way's UserID. When both calls fail, only the way's error is reported.
        /// </summary>
        async void ShowWaySummaryPopup()
        {
            ShowBusyIndicator();

			var wayResponse = await VellaTecApplication.Current.ExecuteCommandAsync(new GetWayCommand(occurrence.WayID, occurrence.PartitionID));
			var accountResponse = await VellaTecApplication.Current.ExecuteCommandAsync(new GetAccountCommand(wayResponse.UserID, occurrence.PartitionID));

			if (wayResponse.Success && accountResponse.Success)
				ShowWaySummaryPopup(wayResponse, accountResponse);
            else if (!wayResponse.Success)
                VellaTecApplication.Current.NotifyError(wayResponse.ErrorCode);
            else if (!accountResponse.Success)
                VellaTecApplication.Current.NotifyError(accountResponse.ErrorCode);

            this.HideBusyIndicator();
		}

        /// <summary>
        /// Replaces any open popup with the way summary built from both responses.
        /// </summary>
        void ShowWaySummaryPopup(WayDetails way, GetAccountResponse account)
        {
            ClosePopup();

			var view = LayoutInflater.Inflate(Resource.Layout.poppup_waysummary, null);
            WaySummaryView.BuildWaySummaryView(view, this, way, account, CurrentCulture);

			ShowPoppup(view);
        }

        /// <summary>
        /// Stores the popup in popupWindow so ClosePopup and OnBackPressed can find it. Callers
        /// close any earlier popup first.
        /// </summary>
        void ShowPoppup(View poppupView)
		{
            popupWindow = new PopupWindow(poppupView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            // Elevation is set only on Lollipop and later, the first version that has it.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			    popupWindow.Elevation = 5.0f;

            // Every popup layout passed here must contain a closeButton; FindViewById would
            // otherwise return null.
            var closeButton = poppupView.FindViewById<ImageButton>(Resource.Id.closeButton);
            closeButton.Click += (s, a) =>
            {
                ClosePopup();
            };

            popupWindow.ShowAtLocation(view, GravityFlags.Center, 0, 0);
        }

        /// <summary>
        /// Setting the field to null matters: OnBackPressed uses null to mean that no popup is
        /// open.
        /// </summary>
        void ClosePopup()
        {
            popupWindow?.Dismiss();
            popupWindow = null;
        }

        /// <summary>
        /// Builds a square marker icon one seventh of the screen width wide (154 px on a 1080 px
        /// screen), drawing the resource and, when text is given, a label centred on it over a
        /// translucent box.
        /// </summary>
        BitmapDescriptor GetWeatherBitmap(int resourceId, string text)
        {
            Drawable background = AppCompatResources.GetDrawable(this, resourceId);
            var iconWidthHeight = Resources.DisplayMetrics.WidthPixels / 7;
            Bitmap bitmap = Bitmap.CreateBitmap(iconWidthHeight, iconWidthHeight, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            // The drawable is scaled to fill the whole bitmap.
            background!.SetBounds(0, 0, iconWidthHeight, iconWidthHeight);
            background.Draw(canvas);

            if (!string.IsNullOrEmpty(text))
            {
                Paint paint = new Paint();
                paint.TextSize = 30;
                paint.SetTypeface(Typeface.DefaultBold);
                paint.TextAlign = Paint.Align.Center;
                paint.SetStyle(Paint.Style.FillAndStroke);

                Paint.FontMetrics metrics = new Paint.FontMetrics();
                paint.GetFontMetrics(metrics);

                var rectMargin = 5;
                // The box is centred on the text's measured width. Its vertical extent comes from
                // the font metrics around a baseline at mid-height, where Top is negative and so
                // reaches above the baseline.
                var rectLeft = bitmap.Width / 2 - paint.MeasureText(text) / 2;
                var rectBottom = bitmap.Height / 2;

                // Dark theme gets a dark translucent box with white text, and light theme gets a
                // light box with black text, so the label stays readable over the icon.
                if (this.IsDarkTheme())
                {
                    paint.Color = Color.ParseColor("#90000000");
                    canvas.DrawRect(rectLeft - rectMargin, metrics.Top + rectBottom - rectMargin, rectLeft + paint.MeasureText(text) + rectMargin, metrics.Bottom + rectBottom + rectMargin, paint);
                    paint.Color = Color.White;
                }
                else
                {
                    paint.Color = Color.ParseColor("#90FFFFFF");
                    canvas.DrawRect(rectLeft - rectMargin, metrics.Top + rectBottom - rectMargin, rectLeft + paint.MeasureText(text) + rectMargin, metrics.Bottom + rectBottom + rectMargin, paint);
                    paint.Color = Color.Black;
                }

                // With centre alignment, x is the middle of the text, and y is the baseline used
                // for the box.
                canvas.DrawText(text, bitmap.Width / 2, bitmap.Height / 2, paint);
            }

            return BitmapDescriptorFactory.FromBitmap(bitmap);
        }

        /// <summary>
        /// Owners choose between moving this one occurrence to a new date and time, or opening the
        /// way editor.
        /// </summary>
        void EditButton_Click(object sender, EventArgs e)
        {
            new AlertDialog.Builder(this)
                .SetMessage(Resource.String.EditModified)
                .SetPositiveButton(Resource.String.UpdateDate, (s, args) =>
                {
                    var date = occurrence.OccurrenceDate.ToLocalTime();
                    // The date picker feeds the time picker, whose result is converted to UTC Unix
                    // seconds for the update command.
                    new DatePickerFragment(date.DateTime, date =>
                    {
                        new TimePickerFragment(date, async time =>
                        {
                            await UpdateOccurrenceDate(new DateTimeOffset(time.ToUniversalTime(), TimeSpan.Zero).ToUnixTimeSeconds());

                        }, this.CurrentCulture).Show(SupportFragmentManager, TimePickerFragment.TAG);
                    }).Show(SupportFragmentManager, DatePickerFragment.TAG);
                })
                .SetNegativeButton(Resource.String.EditWay, (s, args) =>
                {
                    var intent = new Intent(this, typeof(WayActivity));
                    intent.PutExtra("WayID", occurrence.WayID);

                    StartActivity(intent);
                }).Show();

        }

        /// <summary>
        /// Opens the way screen on tab index 1, which is the tab this button leads to.
        /// </summary>
        void FriendsButton_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(WayActivity));
            intent.PutExtra("WayID", occurrence.WayID);
            intent.PutExtra("TabIndexToLoad", 1);

            StartActivity(intent);
        }

        /// <summary>
        /// Starts Google Maps turn-by-turn navigation to the last step's location. Bicycling and
        /// walking each get their own mode letter, and any other mode falls back to the default
        /// letter.
        /// </summary>
        void GMapsButton_Click(object sender, EventArgs e)
        {
            var location = occurrence.Steps.Last().Location.ToString();
            string mode = string.Empty;
            switch (occurrence.Way.Mode)
            {
                case WayMode.Bicycling:
                    mode = "d";
                    break;
                case WayMode.Walking:
                    mode = "w";
                    break;
                default:
                    mode = "b";
                    break;
            }
            var googleMapsIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse($"google.navigation:q={location}&mode={mode}"));
            // The intent is limited to the Maps package. If that package is missing, StartActivity
            // throws, and the catch shows a toast instead.
            googleMapsIntent.SetPackage("com.google.android.apps.maps");
            try
            {
                StartActivity(googleMapsIntent);
            }
            catch
            {
                Toast.MakeText(this, Resource.String.GoogleMapsIsntInstalled, ToastLength.Long).Show();
            }
        }

        void InfoButton_Click(object sender, EventArgs e)
        {
            ShowWaySummaryPopup();
        }

        /// <summary>
        /// The map snapshot is taken asynchronously, and the result comes back in OnSnapshotReady,
        /// which also hides this busy indicator.
        /// </summary>
        void ShareButton_Click(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Share Occurrence");

            ShowBusyIndicator();

            googleMap.Snapshot(this);
        }

        /// <summary>
        /// Saves the snapshot and, if a URI comes back, opens the system share chooser for it as a
        /// PNG.
        /// </summary>
        public void OnSnapshotReady(Bitmap snapshot)
        {
            Android.Net.Uri bmpUri = this.ShareBitmap(snapshot);
            HideBusyIndicator();

            if (bmpUri == null)
            {
                Toast.MakeText(this, Resource.String.CantShareImage, ToastLength.Long).Show();
                return;
            }

            // Replaces the VM policy with a builder that has no detections set, before the file
            // URI is handed to another app.
            StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());

            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.PutExtra(Intent.ExtraStream, bmpUri);
            shareIntent.SetType("image/png");
            StartActivity(Intent.CreateChooser(shareIntent, "Share via"));
        }

        /// <summary>
        /// Writes the bitmap as a PNG with a unique name into the app's files/images folder and
        /// returns a FileProvider content URI. The authority is the package name. Any failure is
        /// reported to Crashes and returns null.
        /// </summary>
        Android.Net.Uri ShareBitmap(Bitmap bitmap)
        {
            try
            {
                string fileName = Guid.NewGuid().ToString() + ".png";
                var path = new Java.IO.File(this.FilesDir.Path, "images");

                if (!Directory.Exists(path.Path))
                    Directory.CreateDirectory(path.Path);

                var filePath = System.IO.Path.Combine(path.Path, fileName);
                var stream = new FileStream(filePath, FileMode.Create);
                // Quality 100 is passed, although PNG compression is lossless either way.
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                stream.Close();

                return FileProvider.GetUriForFile(this, this.PackageName, new Java.IO.File(path, fileName));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                return null;
            }
        }

        /// <summary>
        /// Owners delete the occurrence, with wording that depends on whether the way is recurrent.
        /// Other users unfollow the way instead.
        /// </summary>
        void DeleteButton_Click(object sender, EventArgs e)
        {
            if (occurrence.IsOwner)
            {
                var titleStringResourceId = occurrence.Way.IsRecurrent ? Resource.String.DeleteOccurrenceRecurrentTitle : Resource.String.DeleteOccurrenceTitle;
                var messageStringResourceId = occurrence.Way.IsRecurrent ? Resource.String.DeleteOccurrenceRecurrentMessage : Resource.String.DeleteOccurrenceMessage;

                new AlertDialog.Builder(this)
                    .SetTitle(titleStringResourceId)
                    .SetMessage(messageStringResourceId)
                    .SetPositiveButton(Resource.String.Delete, async (s, args) =>
                    {
                        await DeleteOccurrence();
                    })
                    .SetNegativeButton(Resource.String.CancelDialog, delegate { })
                    .Show();
            }
            else
            {
                new AlertDialog.Builder(this)
                    .SetTitle(Resource.String.UnfollowTitle)
                    .SetMessage(Resource.String.UnfollowMessage)
                    .SetPositiveButton(Resource.String.Delete, async (s, args) =>
                    {
                        await UnfollowWay();
                    })
                    .SetNegativeButton(Resource.String.CancelDialog, delegate { })
                    .Show();
            }
        }

        /// <summary>
        /// The busy indicator is hidden in finally even if the command throws. On success it
        /// returns to MainActivity with the back stack cleared, because this occurrence no longer
        /// exists.
        /// </summary>
        private async Task DeleteOccurrence()
        {
            DeleteOccurenceResponse response = null;

            ShowBusyIndicator();

            try
            {
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new DeleteOccurrenceCommand(occurrence.OccurrenceID));
            }
            finally
            {
                HideBusyIndicator();
            }

            if (response.Success)
            {
                var intent = new Intent(this, typeof(MainActivity));
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);
            }
            else
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
        }

        /// <summary>
        /// Same flow as DeleteOccurrence, but it unfollows the whole way by WayID.
        /// </summary>
        private async Task UnfollowWay()
        {
            UnfollowWayResponse response = null;

            ShowBusyIndicator();

            try
            {
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new UnfollowWayCommand(occurrence.WayID));
            }
            finally
            {
                HideBusyIndicator();
            }

            if (response.Success)
            {
                var intent = new Intent(this, typeof(MainActivity));
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);
            }
            else
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
        }

        /// <summary>
        /// Sends the new date in Unix seconds. On success it swaps in the updated occurrence and
        /// rebuilds the chart and markers; the route drawn on the map is left as it was.
        /// </summary>
        private async Task UpdateOccurrenceDate(long date)
        {
            UpdateOccurrenceResponse response = null;

            ShowBusyIndicator();

            try
            {
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new UpdateOccurrenceCommand(occurrence.OccurrenceID, date));
            }
            finally
            {
                HideBusyIndicator();
            }

            if (response.Success)
            {
                Toast.MakeText(this, Resource.String.OccurenceUpdated, ToastLength.Long).Show();

                if (response.OccurrenceUpdated != null)
                {
                    // Copies the current Way onto the returned occurrence, so the code that reads
                    // occurrence.Way (markers, radius, navigation) keeps the same way after the
                    // swap.
                    response.OccurrenceUpdated.Way = occurrence.Way;
                    occurrence = response.OccurrenceUpdated;

                    InitializeChart();
                    RefreshScreen();
                }
            }
            else
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
        }

        #endregion
    }
}
