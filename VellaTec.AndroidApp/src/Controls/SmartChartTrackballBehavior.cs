/*
 * Positions a Syncfusion chart trackball on a starting weather point and reports index changes. On
 * the first layout it picks the point whose OffsetInMinutes is 0, optionally moving on to the
 * first point not in the past. It then scrolls the zoom window toward that point, or, with no such
 * point, shows the trackball at the second point. The next layout places the trackball on the
 * chosen point once.
 */
using Android.Graphics;
using Com.Syncfusion.Charts;
using VellaTec.Client.Application.Model;
using System;
using System.Drawing;
using System.Linq;

namespace VellaTec.AndroidApp.Controls
{
	public class SmartChartTrackballBehavior : ChartTrackballBehavior
	{
		public Action<int> OnDataIndexChanged { get; set; }

		private bool trackballInitialized = false;
		private WeatherChartData initialWeather = default;
		private bool showLatestOffset;

		/// <summary>
		/// -1 matches no real index, so the first label drawn always fires the callback.
		/// </summary>
		private int dataIndex = -1;

		public SmartChartTrackballBehavior(bool showLatestOffset = false)
		{
			this.showLatestOffset = showLatestOffset;
		}

		protected override void OnLayoutUpdated()
		{
			if (!trackballInitialized)
			{
				var weatherData = Chart.Series.First().ItemsSource.Cast<WeatherChartData>().ToList();

				// SingleOrDefault throws if more than one point has offset 0.
				initialWeather = weatherData.SingleOrDefault(w => w.OffsetInMinutes == 0);
				if (initialWeather != null && showLatestOffset)
				{
					// With showLatestOffset, a zero-offset point already in the past is replaced
					// by the earliest point dated now or later, or by null if there is none.
					if (initialWeather.Date < DateTime.Now.ToLocalTime())
						initialWeather = weatherData.OrderBy(data => data.Date).Where(data => data.Date >= DateTime.Now.ToLocalTime()).FirstOrDefault();
				}
				
				// Initialize sets Trackball initial position and zoom
				if(initialWeather != null)
				{
					var dataCount = weatherData.Count;
					var index = weatherData.IndexOf(initialWeather) - 1;
					var zoomDiff = 1 - Chart.PrimaryAxis.ZoomFactor;

					// Example: 48 points with the chosen one at index 11 gives index 10;
					// ZoomFactor 0.25 gives 10 * 0.75 / 48 ≈ 0.156. A result of zero or less
					// leaves ZoomPosition unchanged.
					var forecastPosition = index * zoomDiff / dataCount;

					if (forecastPosition > 0)
						Chart.PrimaryAxis.ZoomPosition = forecastPosition;
				}
				else if (weatherData.Count > 1)
				{
					var startPosition = GetStartPosition(weatherData[1].Date.ToOADate());
					Show(startPosition.X, startPosition.Y);
				}

				trackballInitialized = true;
			}
			else if (initialWeather != null)
			{
				// When historical weather, gets sets Trackball to correct position
				var x = Chart.PrimaryAxis.ValueToPoint(initialWeather.Date.ToOADate());
				var y = Chart.SecondaryAxis.ValueToPoint(initialWeather.PrecipitationProbability);

				// Clearing initialWeather makes this run once, so later layouts do not move the
				// trackball back.
				Show(x, y);
				initialWeather = null;
			}

			base.OnLayoutUpdated();
		}

		protected override void OnScroll(float pointX, float pointY, float distanceX, float distanceY)
		{
			base.OnScroll(pointX, pointY, distanceX, distanceY);
		}

		protected override void OnDoubleTap(float pointX, float pointY)
		{
			UpdateTrackballPosition(pointX, pointY);
			base.OnDoubleTap(pointX, pointY);
		}

		protected override void DrawLabel(Canvas canvas, ChartPointInfo pointInfo, RectF rect)
		{
			if(pointInfo.DataPointIndex != dataIndex)
			{
				// Invoked without a null check, so OnDataIndexChanged must be assigned before
				// labels are drawn.
				OnDataIndexChanged(pointInfo.DataPointIndex);
				dataIndex = pointInfo.DataPointIndex;
			}

			base.DrawLabel(canvas, pointInfo, rect);
		}

		protected override void OnLongPress(float valueX, float valueY)
		{
			// Disabling long press cancels selected point from Trackball
		}

		private System.Drawing.PointF GetStartPosition(double firstValue)
		{
			// Y is the median of the secondary axis's visible range, which puts the trackball at
			// mid-height.
			return new System.Drawing.PointF(Chart.ValueToPoint(Chart.PrimaryAxis, firstValue),
							  Chart.ValueToPoint(Chart.SecondaryAxis, Chart.SecondaryAxis.VisibleRange.Median));
		}
	}
}
