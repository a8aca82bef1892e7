/*
 * Takes a route computed elsewhere from intent extras and fills the shared ride form's name field
 * with it. It also shows a visibility field, which the base form does not set. The visibility
 * picker writes wayVisibility and, for friends, opens a second picker for privacy distances.
 * BuildCommand packs the route extras, the base form's fields and these choices into a
 * CreateDirectionCommand, which the base class runs when the create button is tapped.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using VellaTec.AndroidApp.Extensions;
using VellaTec.AndroidApp.Fragments;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// Saves a computed route as a ride; the route comes in the extras named after the properties.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateDirectionActivity : CreateWayActivityBase
    {
        public string Name { get; set; }
        public GeoCoordinate StartLocation { get; set; }
        public List<DirectionStep> Steps { get; set; }
        public double TotalDistance { get; set; }
        public string EncodedPoints { get; set; }

        /// <summary>
        /// Starts private, and OnCreate writes its text into the field, so the form and the value
        /// agree before any pick.
        /// </summary>
        private WayVisibility wayVisibility = WayVisibility.Private;
        /// <summary>
        /// Item1 is the departure distance and Item2 the arrival distance.
        /// </summary>
        private (int, int) privacyDistances;
        private EditText txtWayVisibility;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Load CreateDirectionActivity");

            // Each extra is keyed by the property's name, so the sender must use the same names; a
            // missing distance reads as 0.
            Name = Intent.GetStringExtra(nameof(Name));
            StartLocation = Intent.GetExtra<GeoCoordinate>(nameof(StartLocation));
            Steps = Intent.GetExtra<List<DirectionStep>>(nameof(Steps));
            TotalDistance = Intent.GetDoubleExtra(nameof(TotalDistance), 0);
            EncodedPoints = Intent.GetStringExtra(nameof(EncodedPoints));

            // Works only after base.OnCreate has set the layout and found txtWayName.
            txtWayName.Text = Name;
            txtWayVisibility = FindViewById<EditText>(Resource.Id.txt_wayVisibility);
            txtWayVisibility.Visibility = ViewStates.Visible;
            // Not focusable, so a tap opens the picker instead of the keyboard.
            txtWayVisibility.Focusable = false;
            txtWayVisibility.Click += SetVisibility;
            txtWayVisibility.SetText(wayVisibility.GetWayVisibilityResourceStringId());
        }

        /// <summary>
        /// Friends visibility asks for privacy distances; any other visibility has none.
        /// </summary>
        private void SetVisibility(object sender, EventArgs e)
        {
            new VisibilityPickerFragment(wayVisibility, (visibility) =>
            {
                wayVisibility = visibility;
                txtWayVisibility.SetText(wayVisibility.GetWayVisibilityResourceStringId());
                // Reset on every pick, so leaving friends sends (0, 0): friends with (500, 300),
                // then private, gives (0, 0). Choosing friends again starts the picker from (0,
                // 0).
                privacyDistances = (0, 0);
                if (wayVisibility == WayVisibility.Friends)
                {
                    new WayPrivcacyPickerFragment(privacyDistances, (distances) => privacyDistances = distances).Show(SupportFragmentManager, WayPrivcacyPickerFragment.TAG);
                }
            }).Show(SupportFragmentManager, VisibilityPickerFragment.TAG);
        }

        protected override CreateWayCommandBase BuildCommand()
        {
            // Date, duration, recurrence days and mode come from the base form, read at the moment
            // of the click.
            return new CreateDirectionCommand(txtWayName.Text, txtWayDescription.Text, isRecurrentSwitch.Checked, StartLocation, Steps, EncodedPoints, TotalDistance,
                wayDate, WayDuration, wayRecurrenceDays, WayMode, wayVisibility, privacyDistances.Item1, privacyDistances.Item2);
        }
    }
}
