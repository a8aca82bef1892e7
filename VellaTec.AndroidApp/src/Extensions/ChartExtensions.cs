using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Views;
using Android.Widget;
using Com.Syncfusion.Charts;
using VellaTec.AndroidApp.Controls;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Extensions;

namespace VellaTec.AndroidApp.Extensions
{
    /// <summary>
    /// The weather charts share a 0–120 percentage axis; the band above 100 holds the thumbnails.
    /// </summary>
    public static class ChartExtensions
    {
        public static void AddZoomPanBehavior(this SfChart chart)
        {
            chart.Behaviors.Add(new ChartZoomPanBehavior { ZoomMode = ZoomMode.X });
        }

        public static void AddTrackballBehavior(this SfChart chart, Action<int> onDataIndexChanged, bool showLatestOffset = false)
        {
            chart.Behaviors.Add(new SmartChartTrackballBehavior(showLatestOffset) { OnDataIndexChanged = onDataIndexChanged });
        }

        /// <summary>
        /// A condition icon of size pixels every step points. Hidden (subscriber-only) points get
        /// none unless includeHidden.
        /// </summary>
        public static void AddThumbAnnotations(this SfChart chart, int size, List<WeatherChartData> datas, int step, bool includeHidden = false)
        {
            for (var i = 0; i < datas.Count; i += step)
            {
                if (datas[i].IsHidden && !includeHidden)
                    continue;

                var image = new ImageView(chart.Context) { LayoutParameters = new ViewGroup.LayoutParams(size, size) };
                image.SetWeatherConditionImage(datas[i].Condition);
                chart.Annotations.Add(new ViewAnnotation { X1 = datas[i].Date, Y1 = 110, View = image });
            }
        }

        /// <summary>
        /// A line labelled with the day where each new day starts. Without a subscription, hidden
        /// days get none.
        /// </summary>
        public static void AddNewDayAnnotations(this SfChart chart, List<WeatherChartData> datas, CultureInfo culture, bool isPremium = true, bool includeYear = false)
        {
            for (var i = 1; i < datas.Count; i++)
            {
                var date = datas[i].Date;
                if (date.Date == datas[i - 1].Date.Date || (datas[i].IsHidden && !isPremium))
                    continue;

                var text = date.ToDateStringLocal(culture) + (includeYear ? " " + date.Year : string.Empty);
                chart.Annotations.Add(new VerticalLineAnnotation { X1 = date.Date, Text = text });
            }
        }

        public static void AddDepartureAnnotation(this SfChart chart, DateTime departure, CultureInfo culture)
        {
            chart.Annotations.Add(new VerticalLineAnnotation { X1 = departure, Text = departure.ToString("t", culture) });
        }
    }
}
