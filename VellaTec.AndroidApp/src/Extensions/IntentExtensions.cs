using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Newtonsoft.Json;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Extensions
{
    public static class IntentExtensions
    {
        /// <summary>
        /// Objects travel as JSON; GetExtra reads them back.
        /// </summary>
        public static Intent PutExtra<T>(this Intent intent, string name, T value)
        {
            return intent.PutExtra(name, JsonConvert.SerializeObject(value));
        }

        public static T GetExtra<T>(this Intent intent, string name)
        {
            return JsonConvert.DeserializeObject<T>(intent.GetStringExtra(name));
        }

        /// <summary>
        /// The extras CreateDirectionActivity reads, for a way known by its encoded points: it
        /// starts at the first point and its one step is the last.
        /// </summary>
        internal static Intent PutDirectionExtras(this Intent intent, string name, WayMode mode, string encodedPoints, double distance, TimeSpan duration)
        {
            var points = GeoCoordinate.DecodePoints(encodedPoints);
            intent.PutExtra("Name", name);
            intent.PutExtra("StartLocation", points.First());
            intent.PutExtra("Steps", new List<DirectionStep>
            {
                new DirectionStep { Location = points.Last(), Distance = new Distance { MetricValue = distance, ImperialValue = distance / 1609.344 } }
            });
            intent.PutExtra("TotalDistance", distance);
            intent.PutExtra("WayMode", mode.ToString());
            intent.PutExtra("EncodedPoints", encodedPoints);
            intent.PutExtra("WayDuration", duration.ToString());
            return intent;
        }
    }
}
