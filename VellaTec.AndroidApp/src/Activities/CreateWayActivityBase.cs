/*
 * Builds the new-ride form shared by the subclasses. OnCreate reads the mode and duration from
 * string extras, finds the name, description, date, duration and recurrence controls, and hooks
 * the create button. The date and duration fields open chained picker fragments; their callbacks
 * write into the fields below and refresh the shown text. On create, the subclass's BuildCommand
 * turns those fields into a command, which the application runs behind a busy indicator. Success
 * returns to the ride list, and failure is reported by error code. Subclasses must call
 * base.OnCreate before using the protected views, because it sets the layout and finds them.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using VellaTec.AndroidApp.Extensions;
using VellaTec.AndroidApp.Fragments;
using VellaTec.Client;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// The new-ride form shared by the direction and walking screens; the subclass builds the
    /// command from it.
    /// </summary>
    public abstract class CreateWayActivityBase : ActivityBase
    {
        public WayMode WayMode { get; set; }
        public TimeSpan WayDuration { get; set; }

        protected EditText txtWayName;
        protected EditText txtWayDescription;
        protected Switch isRecurrentSwitch;
        // A one-off ride must start in the future; tomorrow morning is offered first.
        protected DateTime wayDate = DateTime.Today.AddDays(1).AddHours(8);
        /// <summary>
        /// Empty means no weekday picked; the recurrence picker's result replaces the whole list.
        /// </summary>
        protected List<int> wayRecurrenceDays = new List<int>();
        private EditText txtWayDate;
        private EditText txtWayDuration;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_create_way);

            // Case is ignored, so "bike" and "Bike" both parse. A missing or unknown name throws
            // here.
            WayMode = Enum.Parse<WayMode>(Intent.GetStringExtra(nameof(WayMode)), true);
            // Expects text such as "01:00:00"; null or malformed text throws.
            WayDuration = TimeSpan.Parse(Intent.GetStringExtra(nameof(WayDuration)));

            txtWayName = FindViewById<EditText>(Resource.Id.txt_wayName);
            txtWayDescription = FindViewById<EditText>(Resource.Id.txt_wayDescription);
            txtWayDate = FindViewById<EditText>(Resource.Id.txt_wayDate);
            // Not focusable, so a tap opens the pickers instead of the keyboard; the duration
            // field below works the same way.
            txtWayDate.Focusable = false;
            txtWayDate.Click += SetDate;
            txtWayDuration = FindViewById<EditText>(Resource.Id.txt_wayDuration);
            txtWayDuration.Focusable = false;
            txtWayDuration.Click += SetDuration;
            txtWayDuration.Text = WayDuration.DisplayWayDuration(this);
            isRecurrentSwitch = FindViewById<Switch>(Resource.Id.isRecurrent);
            // Toggling only redraws the text. wayDate and the recurrence days are kept, so
            // switching back shows the earlier values.
            isRecurrentSwitch.CheckedChange += (sender, e) => DisplayWayDate();
            DisplayWayDate();

            FindViewById<Button>(Resource.Id.btn_createWay).Click += CreateWayButton_Click;
        }

        protected abstract CreateWayCommandBase BuildCommand();

        /// <summary>
        /// A one-off ride asks for a date and then a time; a recurring ride asks for a time and
        /// then weekdays.
        /// </summary>
        private void SetDate(object sender, EventArgs e)
        {
            if (!isRecurrentSwitch.Checked)
            {
                new DatePickerFragment(wayDate, (date) =>
                {
                    // The date is stored before the time picker opens, so that picker starts on
                    // the new day. Its result then replaces wayDate again through SetWayDate.
                    SetWayDate(date);
                    new TimePickerFragment(wayDate, SetWayDate, CurrentCulture).Show(SupportFragmentManager, TimePickerFragment.TAG);
                }).Show(SupportFragmentManager, DatePickerFragment.TAG);
            }
            else
            {
                new TimePickerFragment(wayDate, (time) =>
                {
                    SetWayDate(time);
                    new RecurrencePickerFragment(wayRecurrenceDays, (recurrenceDays) =>
                    {
                        // The picker's list replaces the old one, and the text is redrawn with it.
                        wayRecurrenceDays = recurrenceDays;
                        DisplayWayDate();
                    }, CurrentCulture).Show(SupportFragmentManager, RecurrencePickerFragment.TAG);
                }, CurrentCulture).Show(SupportFragmentManager, TimePickerFragment.TAG);
            }
        }

        private void SetWayDate(DateTime date)
        {
            wayDate = date;
            // Every change to wayDate passes through here, so the field text follows the value.
            DisplayWayDate();
        }

        private void DisplayWayDate()
        {
            // The text depends on the switch: a dated ride for one-off rides, or a time with the
            // chosen weekdays for recurring ones.
            txtWayDate.Text = wayDate.DisplayWayDate(this, isRecurrentSwitch.Checked, wayRecurrenceDays, CurrentCulture);
        }

        private void SetDuration(object sender, EventArgs e)
        {
            new DurationPickerFragment(WayDuration, (duration) =>
            {
                WayDuration = duration;
                txtWayDuration.Text = WayDuration.DisplayWayDuration(this);
            }).Show(SupportFragmentManager, DurationPickerFragment.TAG);
        }

        /// <summary>
        /// A form the client's validator refuses comes back as a failed response and is shown
        /// like any other error.
        /// </summary>
        private async void CreateWayButton_Click(object sender, EventArgs e)
        {
            CreateWayResponse response;
            // Hidden in finally, so the indicator goes away even if BuildCommand or the call
            // throws.
            ShowBusyIndicator();
            try
            {
                Analytics.TrackEvent("Create Ride");
                // BuildCommand runs at click time, so it reads the form as it is now.
                response = await VellaTecApplication.Current.ExecuteCommandAsync(BuildCommand());
            }
            finally
            {
                HideBusyIndicator();
            }

            if (response.Success)
            {
                // Back to the ride list, dropping the screens that led here.
                Intent intent = new Intent(this, typeof(MyRidesActivity));
                intent.SetFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                // Finishing also closes this form when the ride list was not already below it.
                Finish();
            }
            else
            {
                // The response's error code decides the message shown.
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }
    }
}
