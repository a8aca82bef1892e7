/*
 * Shows and edits one ride, chosen by WayID. The fragment fetches the ride's details, fills the
 * form, and lets the user change date, duration and visibility through chained picker dialogs. The
 * pickers' callbacks write back into the Way* properties and into the privacy distances held on
 * the loaded way object. UpdateWayButton_Click sends all of that in one update command, together
 * with the text fields and the switch. Loading runs without being awaited, so the date, duration
 * and visibility tap handlers are attached only after a successful load, and the save handler
 * checks for a loaded way itself.
 */
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Views;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using AndroidX.Fragment.App;
using System;
using System.Collections.Generic;
using VellaTec.Client.Extensions;
using VellaTec.AndroidApp.Extensions;
using MediatR;
using Microsoft.AppCenter.Analytics;

namespace VellaTec.AndroidApp.Fragments
{
    public class WayDetailsFragment : FragmentBase
    {
        /// <summary>
        /// Must be set before the view is created, because LoadWay reads it to fetch the ride.
        /// </summary>
        public int WayID { get; set; }
        public TimeSpan WayDuration { get; private set; }
        public DateTime WayDate { get; private set; }
        public bool IsWayRecurrent { get; set; }
        public bool IsWayActive { get; set; }
        /// <summary>
        /// Filled from the cron expression on load, and replaced as a whole list by the recurrence
        /// picker.
        /// </summary>
        public List<int> WayRecurrenceDays { get; private set; }
        public WayVisibility WayVisibility { get; private set; }

        /// <summary>
        /// Null until GetWayCommand returns. It also carries the departure and arrival privacy
        /// distances, which the visibility flow edits in place.
        /// </summary>
        private WayDetails way;
        private EditText txtWayName;
        private EditText txtWayDescription;
        private EditText txtWayDate;
        private EditText txtWayDuration;
        private EditText txtWayVisibility;
        private ImageView imgWayMode;
        private Switch isActiveSwitch;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.way_details, container, false);
            txtWayName = view.FindViewById<EditText>(Resource.Id.txt_wayName);
            txtWayDescription = view.FindViewById<EditText>(Resource.Id.txt_wayDescription);
            txtWayDuration = view.FindViewById<EditText>(Resource.Id.txt_wayDuration);
            // Duration, date and visibility cannot take focus, so no keyboard opens; they change
            // only through the pickers attached after loading.
            txtWayDuration.Focusable = false;
            txtWayDate = view.FindViewById<EditText>(Resource.Id.txt_wayDate);
            txtWayDate.Clickable = true;
            txtWayDate.Focusable = false;
            txtWayVisibility = view.FindViewById<EditText>(Resource.Id.txt_wayVisibility);
            txtWayVisibility.Focusable = false;
            isActiveSwitch = view.FindViewById<Switch>(Resource.Id.isActive);
            imgWayMode = view.FindViewById<ImageView>(Resource.Id.modalities_list_icon);

            // Starts loading without waiting; the save handler is attached next, and does nothing
            // while way is not loaded.
            LoadWay();            
            Button button = view.FindViewById<Button>(Resource.Id.btn_updateWay);
            button.Click += UpdateWayButton_Click;

            return view;
        }        

        private async void LoadWay()
        {
            // These three flags record how far loading got, so an exception logged to Analytics
            // shows whether it happened before success was known, while setting state, or while
            // filling the views.
            var waySuccess = false;
            var initialized = false;
            var loaded = false;
            try
            {
                MeltevelActivityBase?.ShowBusyIndicator();
                // The inner finally hides the busy indicator even when the command throws, before
                // the outer catch reports the exception.
                try
                {
                    way = await VellaTecApplication.Current.ExecuteCommandAsync(new GetWayCommand(WayID));                
                }
                finally
                {
                    MeltevelActivityBase?.HideBusyIndicator();
                }
                if (way.Success)
                {
                    waySuccess = true;
                    // The duration arrives in seconds; for example, 5400 becomes a TimeSpan of 1 h
                    // 30 min.
                    WayDuration = TimeSpan.FromSeconds(way.Duration);
                    IsWayRecurrent = way.IsRecurrent;
                    IsWayActive = way.IsActive;                   
                    // The recurrence days and the date both come from the same cron expression,
                    // and the date conversion depends on whether the ride is recurrent.
                    WayRecurrenceDays = way.CronExpression.CronExpressionToDays();
                    WayDate = way.CronExpression.CronExpressionToDate(IsWayRecurrent);
                    WayVisibility = way.Visibility;
                    initialized = true;
                    LoadInfos();                    
                    loaded = true;
                }
                else
                {
                    // On failure the error is reported, and the splash screen starts in a new task
                    // that clears the current one.
                    VellaTecApplication.Current.NotifyError(way.ErrorCode);
                    Intent intent = new Intent(Android.App.Application.Context, typeof(Activities.SplashScreenActivity));
                    intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    Android.App.Application.Context.StartActivity(intent);

                }
            }
            catch (Exception e)
            {                
                var arg = "Error LoadWay";
                var properties = new Dictionary<string, string>();
                properties.Add("ErrorMessage", e.Message);                
                properties.Add("ErrorStack", e.StackTrace);
                properties.Add("WaySuccess", waySuccess.ToString());
                properties.Add("Initialized", initialized.ToString());
                properties.Add("Loaded", loaded.ToString());
                Analytics.TrackEvent(arg, properties);
                VellaTecApplication.Current.NotifyError(ErrorCode.GeneralError);
            }            
        }

        /// <summary>
        /// Runs after a successful load. The click handlers are added here with +=, so this must
        /// run only once per view or each tap would open its picker more than once.
        /// </summary>
        private void LoadInfos()
        {
            txtWayName.Text = way.Name;
            txtWayDescription.Text = way.Description;
            txtWayDuration.Text = TimeSpan.FromSeconds(way.Duration).DisplayWayDuration(Activity);
            txtWayDuration.Click += SetDuration;
            txtWayDuration.Clickable = true;
            isActiveSwitch.Checked = IsWayActive;
            DisplayWayDate();
            // Visibility is shown and editable only for itineraries; for other types,
            // WayVisibility is still sent on save as it was loaded.
            if (way.Type == WayType.Itinerary)
            {
                txtWayVisibility.Visibility = ViewStates.Visible;
                txtWayVisibility.Clickable = true;
                txtWayVisibility.Click += SetVisibility;
                DisplayWayVisibility();                
            }
            txtWayDate.Click += SetDate;
        }

        /// <summary>
        /// One-off rides pick a date and then a time, while recurrent rides pick a time and then
        /// the weekdays. Each step writes WayDate or WayRecurrenceDays and refreshes the text
        /// before opening the next picker, so cancelling a later picker keeps the earlier choice.
        /// </summary>
        private void SetDate(object sender, EventArgs e)
        {
            if (!IsWayRecurrent)
            {
                // DatePickerFragment keeps the current hour and minute on the new date, and the
                // time picker then starts from that value.
                var datePickerFragment = new DatePickerFragment(WayDate, (date) =>
                {
                    WayDate = date;
                    DisplayWayDate();
                    TimePickerFragment timePickerFragment = new TimePickerFragment(WayDate, (time) =>
                    {
                        WayDate = time;
                        DisplayWayDate();
                    }, MeltevelActivityBase.CurrentCulture);
                    timePickerFragment.Show(Activity.SupportFragmentManager, TimePickerFragment.TAG);
                });

                datePickerFragment.Show(Activity.SupportFragmentManager, TimePickerFragment.TAG);
            }
            else
            {
                TimePickerFragment timePickerFragment = new TimePickerFragment(WayDate, (time) =>
                {
                    WayDate = time;
                    DisplayWayDate();
                    RecurrencePickerFragment recurrencePickerFragment = new RecurrencePickerFragment(WayRecurrenceDays, (recurrenceDays) =>
                    {
                        WayRecurrenceDays = recurrenceDays;
                        DisplayWayDate();

                    }, MeltevelActivityBase.CurrentCulture);
                    recurrencePickerFragment.Show(Activity.SupportFragmentManager, RecurrencePickerFragment.TAG);
                }, MeltevelActivityBase.CurrentCulture);
                timePickerFragment.Show(Activity.SupportFragmentManager, TimePickerFragment.TAG);
            }
        }
        
        /// <summary>
        /// The new duration lives only in WayDuration until saved; way.Duration keeps the loaded
        /// value.
        /// </summary>
        private void SetDuration(object sender, EventArgs e)
        {
            var durationPickerFragment = new DurationPickerFragment(WayDuration, (duration) =>
            {
                WayDuration = duration;
                txtWayDuration.Text = WayDuration.DisplayWayDuration(Activity);
            });
            durationPickerFragment.Show(Activity.SupportFragmentManager, DurationPickerFragment.TAG);
        }

        private void SetVisibility(object sender, EventArgs e)
        {
            var visibilityPickerFragment = new VisibilityPickerFragment(WayVisibility, (visibility) =>
            {
                WayVisibility = visibility;
                DisplayWayVisibility();
                // Choosing Friends opens the privacy picker seeded with the current departure and
                // arrival distances, and any other choice resets both to 0. Either way the
                // distances are written onto the loaded way object and sent with the next save.
                if (WayVisibility == WayVisibility.Friends)
                {
                    var wayPrivcacyPickerFragment = new WayPrivcacyPickerFragment((way.DepartureDistancePrivacy, way.ArrivalDistancePrivacy), (privacyDistances) =>
                    {
                        way.DepartureDistancePrivacy = privacyDistances.Item1;
                        way.ArrivalDistancePrivacy = privacyDistances.Item2;
                    });
                    wayPrivcacyPickerFragment.Show(Activity.SupportFragmentManager, RecurrencePickerFragment.TAG);
                }
                else
                {
                    way.DepartureDistancePrivacy = 0;
                    way.ArrivalDistancePrivacy = 0;
                }
            });
            visibilityPickerFragment.Show(Activity.SupportFragmentManager, DurationPickerFragment.TAG);
        }

        private void DisplayWayDate()
        {
            // Falls back to the culture from the application context's resources when there is no
            // host activity base.
            txtWayDate.Text = WayDate.DisplayWayDate(Activity, IsWayRecurrent, WayRecurrenceDays, MeltevelActivityBase != null ? MeltevelActivityBase.CurrentCulture : ContextExtensions.GetCurrentCulture(MeltevelApp.CurrentContext.Resources));
        }        

        private void DisplayWayVisibility()
        {
            txtWayVisibility.SetText(WayVisibility.GetWayVisibilityResourceStringId());
        }

        /// <summary>
        /// Sends every field of the form to the server; the active state comes from the switch at
        /// the moment of the tap. Nothing is sent before the ride has loaded.
        /// </summary>
        private async void UpdateWayButton_Click(object sender, EventArgs e)
        {
            // The check passes only after a successful load, so a tap while loading or after a
            // failed load does nothing.
            if (way?.Success != true)
                return;
            UpdateWayResponse response = null;
            MeltevelActivityBase?.ShowBusyIndicator();
            try
            {
                Analytics.TrackEvent("Update Ride");
                // Name and description are read from the text fields at the moment of the tap.
                // Date, duration, visibility and recurrence come from the properties the pickers
                // updated.
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new UpdateWayCommand(WayID, txtWayName.Text, txtWayDescription.Text, WayDate, WayDuration, WayVisibility, way.DepartureDistancePrivacy, way.ArrivalDistancePrivacy, isActiveSwitch.Checked, IsWayRecurrent, WayRecurrenceDays));
            }
            catch (Exception)
            {
                // A command that throws is reported below as a general error.
            }
            finally
            {
                MeltevelActivityBase?.HideBusyIndicator();
            }
            if (response?.Success == true)
            {                
                Toast.MakeText(Activity, Resource.String.modificationSucceed, ToastLength.Long).Show();                
            }
            else
            {
                // A response left null because the command threw is reported as GeneralError.
                VellaTecApplication.Current.NotifyError(response?.ErrorCode ?? ErrorCode.GeneralError);
            }
        }


    }
}
