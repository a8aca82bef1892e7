using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Microsoft.AppCenter.Analytics;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// Saves a walk drawn as a circle; walks are always private.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateWalkingActivity : CreateWayActivityBase
    {
        /// <summary>
        /// Index 0 is the centre and index 1 the radius point.
        /// </summary>
        public List<GeoCoordinate> WalkingPoints { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Load CreateWalkingActivity");
            WalkingPoints = Intent.GetExtra<List<GeoCoordinate>>(nameof(WalkingPoints));
        }

        protected override CreateWayCommandBase BuildCommand()
        {
            return new CreateWalkingCommand(txtWayName.Text, txtWayDescription.Text, isRecurrentSwitch.Checked, WalkingPoints, wayDate, WayDuration, wayRecurrenceDays, WayMode);
        }
    }
}
