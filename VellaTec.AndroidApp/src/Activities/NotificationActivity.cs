/*
 * Lets the user view and edit three groups of notification preferences and save them to the
 * server: a daily notice scheduled by a cron expression, a notice before an occurrence starts, and
 * a notice ahead of bad conditions on a way. OnCreate binds the views, fills the delay lists and
 * wires each switch to enable its dependent controls. It then fetches the current settings unless
 * there is no network access. Loaded settings are pushed into the controls, and the save button
 * reads them back through GetNotificationSettings and sends a save command. Each spinner position
 * maps to a minute value through paired label and value lists, so the two lists of a pair must
 * keep the same length and order.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content.PM;
using Android.Content;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Extensions;
using VellaTec.AndroidApp.Fragments;
using VellaTec.AndroidApp.Extensions;
using Microsoft.AppCenter.Analytics;

namespace VellaTec.AndroidApp.Activities
{
    /// <summary>
    /// Registered with Android as an activity whose screen is locked to portrait orientation.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class NotificationActivity : ActivityBase
    {
        private Switch switchDailyNotif;
        private EditText cronDailyNotif;
        /// <summary>
        /// Holds the cron string that is saved. The cronDailyNotif text box only shows a formatted
        /// form of it, rebuilt whenever this field changes.
        /// </summary>
        private String cronDailyExpression;
        private CheckBox checkboxDailyBadConditionOnly;

        private Switch switchOccurrenceStartingNotif;
        private Spinner spinnerOccurrenceStartingDelay;
        private CheckBox checkboxOccurrenceStartingBadConditionOnly;

        /// <summary>
        /// Index-aligned with occurrenceStartingDelayValues: the label at position i describes
        /// values[i] minutes, and the spinner's selected position is used directly as that index.
        /// </summary>
        private readonly List<String> occurrenceStartingDelayLabels = new List<string>();
        private readonly List<Int32> occurrenceStartingDelayValues = new List<int>();

        private Switch switchWayBadConditionNotif;
        private Spinner spinnerWayBadConditionDelay;

        /// <summary>
        /// Index-aligned in the same way as the occurrence-starting pair, covering 60 to 2880
        /// minutes.
        /// </summary>
        private readonly List<String> wayBadConditionDelayLabels = new List<string>();
        private readonly List<Int32> wayBadConditionDelayValues = new List<int>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Analytics.TrackEvent("Load NotificationActivity");

            SetContentView(Resource.Layout.activity_notification);
            // Runs before the adapters below are created, so the spinners have their items when
            // they are bound.
            InitializeDelayArrays();

            switchDailyNotif = FindViewById<Switch>(Resource.Id.switchDaliyNotif);

            cronDailyNotif = FindViewById<EditText>(Resource.Id.cronDailyNotif);
            // Clickable but not focusable, so a tap raises Click without the field taking focus
            // for typing. The value changes only through the pickers.
            cronDailyNotif.Clickable = true;
            cronDailyNotif.Focusable = false;

            checkboxDailyBadConditionOnly = FindViewById<CheckBox>(Resource.Id.checkboxDailyBadConditionOnly);
            // Sets the initial enabled state from the switch's layout default. The handler below
            // keeps it in sync afterwards, including when LoadNotificationSettings later sets
            // Checked, because the handlers are wired before loading.
            cronDailyNotif.Enabled = switchDailyNotif.Checked;
            checkboxDailyBadConditionOnly.Enabled = switchDailyNotif.Checked;

            switchDailyNotif.CheckedChange += (s, a) => 
            {
                cronDailyNotif.Enabled = a.IsChecked;
                checkboxDailyBadConditionOnly.Enabled = a.IsChecked;
            };

            switchOccurrenceStartingNotif = FindViewById<Switch>(Resource.Id.switchOccurrenceStartingNotif);
            spinnerOccurrenceStartingDelay = FindViewById<Spinner>(Resource.Id.spinnerOccurrenceStartingDelay);

            var occurrenceStartingAdapter = new ArrayAdapter<String>(this, Resource.Layout.spinner_item, occurrenceStartingDelayLabels);
            occurrenceStartingAdapter.SetDropDownViewResource(Resource.Layout.spinner_item);
            spinnerOccurrenceStartingDelay.Adapter = occurrenceStartingAdapter;
            spinnerOccurrenceStartingDelay.Enabled = switchOccurrenceStartingNotif.Checked;

            checkboxOccurrenceStartingBadConditionOnly = FindViewById<CheckBox>(Resource.Id.checkboxOccurrenceStartingBadConditionOnly);
            checkboxOccurrenceStartingBadConditionOnly.Enabled = switchOccurrenceStartingNotif.Checked; 

            switchOccurrenceStartingNotif.CheckedChange += (s, a) => 
            {
                spinnerOccurrenceStartingDelay.Enabled = a.IsChecked;
                checkboxOccurrenceStartingBadConditionOnly.Enabled = a.IsChecked;
            };

            switchWayBadConditionNotif = FindViewById<Switch>(Resource.Id.switchWayBadConditionNotif);
            spinnerWayBadConditionDelay = FindViewById<Spinner>(Resource.Id.spinnerWayBadConditionDelay);

            var wayBadConditionAdapter = new ArrayAdapter<String>(this, Resource.Layout.spinner_item, wayBadConditionDelayLabels);
            wayBadConditionAdapter.SetDropDownViewResource(Resource.Layout.spinner_item);
            spinnerWayBadConditionDelay.Adapter = wayBadConditionAdapter;
            spinnerWayBadConditionDelay.Enabled = switchWayBadConditionNotif.Checked;

            switchWayBadConditionNotif.CheckedChange += (s, a) => spinnerWayBadConditionDelay.Enabled = a.IsChecked;

            FindViewById<ImageView>(Resource.Id.btnSettings).Click += BtnSettings_Click;

            // The save button is semi-transparent so it does not fully hide the content underneath
            // it.
            var btnSave = FindViewById<Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.btnfSave);
            btnSave.Alpha = 0.75f;
            btnSave.Click += BtnSave_Click;

            // Without network access, the activity calls GoToMain and returns before any settings
            // request is sent. The handlers above are already attached.
            if (!VellaTecApplication.Current.HasNetworkAccess())
            {
                GoToMain();
                return;
            }
            
            LoadNotificationSettings();
        }

        /// <summary>
        /// async void, so OnCreate can start it without awaiting it. The controls are filled once
        /// the command completes.
        /// </summary>
        private async void LoadNotificationSettings()
        {
            ShowBusyIndicator();            
                        
            GetNotificationSettingsResponse response;
            try
            {
                response = await VellaTecApplication.Current.ExecuteCommandAsync(new GetNotificationSettingsCommand());
            }
            finally
            {
                // In finally, so the busy indicator is cleared even if the command throws.
                HideBusyIndicator();
            }
                        
            if (response.Success)
            {
                // A successful response without settings is treated as all defaults.
                if (response.NotificationSettings is null) response.NotificationSettings = new UserNotificationSettings();
                LoadNotificationSettings(response.NotificationSettings);
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }

        private void LoadNotificationSettings(UserNotificationSettings notificationSettings)
        {
            // Each missing section is replaced with a default object, so the property reads below
            // never dereference null.
            if (notificationSettings.DailyNotificationSettings is null) notificationSettings.DailyNotificationSettings = new DailyNotificationSettings();
            if (notificationSettings.OccurrenceStartingSettings is null) notificationSettings.OccurrenceStartingSettings = new OccurrenceStartingNotificationSettings();
            if (notificationSettings.WayBadConditionSettings is null) notificationSettings.WayBadConditionSettings = new WayBadConditionNotificationSettings();

            switchDailyNotif.Checked = notificationSettings.DailyNotificationSettings.Enable;

            checkboxDailyBadConditionOnly.Checked = notificationSettings.DailyNotificationSettings.NotifyOnlyIfBadWeatherCondition;

            cronDailyExpression = notificationSettings.DailyNotificationSettings.CronExpression;
            // The cron string is converted to a time and its list of recurrence days, then
            // formatted for display with a day label in the current culture.
            cronDailyNotif.Text = cronDailyExpression.CronExpressionToDate(true).DisplayWayDate(this, dayLabel: true, cronDailyExpression.CronExpressionToDays(), CurrentCulture);
            // Subscribed here rather than in OnCreate, so the pickers only open once a cron
            // expression has been loaded.
            cronDailyNotif.Click += CronDailyNotif_Click;

            switchOccurrenceStartingNotif.Checked = notificationSettings.OccurrenceStartingSettings.Enable;

            // The stored delay is truncated to whole minutes and looked up in the value list. For
            // example, 2 hours gives 120, which is index 3. A delay not in the list, such as 90
            // minutes, gives -1, and the spinner keeps its current selection.
            int occurrenceStartingIndex = occurrenceStartingDelayValues.IndexOf((int)notificationSettings.OccurrenceStartingSettings.NotifyBeforeDelay.TotalMinutes);
            if (occurrenceStartingIndex != -1)
            {
                spinnerOccurrenceStartingDelay.SetSelection(occurrenceStartingIndex);
            }

            checkboxOccurrenceStartingBadConditionOnly.Checked = notificationSettings.OccurrenceStartingSettings.NotifyOnlyIfBadWeatherCondition;

            switchWayBadConditionNotif.Checked = notificationSettings.WayBadConditionSettings.Enable;

            // Same lookup as above. For example, a 1-day delay gives 1440 minutes, which is index
            // 4.
            int wayBadConditionIndex = wayBadConditionDelayValues.IndexOf((int)notificationSettings.WayBadConditionSettings.NotifyBeforeDelay.TotalMinutes);
            if (wayBadConditionIndex != -1)
            {
                spinnerWayBadConditionDelay.SetSelection(wayBadConditionIndex);
            }
        }

        private void InitializeDelayArrays()
        {
            // Each label fills pattern_minutes with a number and a unit string. The order here
            // must match the value list below, so "1 hour" sits at the same position as 60.
            occurrenceStartingDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 15, Resources.GetString(Resource.String.label_mn)));
            occurrenceStartingDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 30, Resources.GetString(Resource.String.label_mn)));
            occurrenceStartingDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 1, Resources.GetString(Resource.String.label_hour)));
            occurrenceStartingDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 2, Resources.GetString(Resource.String.label_hours)));
            occurrenceStartingDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 4, Resources.GetString(Resource.String.label_hours)));
                        
            // Minutes, in the same order as the labels above.
            occurrenceStartingDelayValues.Add(15);
            occurrenceStartingDelayValues.Add(30);
            occurrenceStartingDelayValues.Add(60);
            occurrenceStartingDelayValues.Add(120);
            occurrenceStartingDelayValues.Add(240);

            wayBadConditionDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 1, Resources.GetString(Resource.String.label_hour)));
            wayBadConditionDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 4, Resources.GetString(Resource.String.label_hours)));
            wayBadConditionDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 8, Resources.GetString(Resource.String.label_hours)));
            wayBadConditionDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 12, Resources.GetString(Resource.String.label_hours)));
            wayBadConditionDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 1, Resources.GetString(Resource.String.label_day)));
            wayBadConditionDelayLabels.Add(String.Format(Resources.GetString(Resource.String.pattern_minutes), 2, Resources.GetString(Resource.String.label_days)));
                        
            // 1440 is one day and 2880 is two days, matching the last two labels.
            wayBadConditionDelayValues.Add(60);
            wayBadConditionDelayValues.Add(240);
            wayBadConditionDelayValues.Add(480);
            wayBadConditionDelayValues.Add(720);
            wayBadConditionDelayValues.Add(1440);
            wayBadConditionDelayValues.Add(2880);
        }

        private void CronDailyNotif_Click(object sender, EventArgs e)
        {
            // Taps are ignored while the daily switch is off, which is also when the field is
            // disabled.
            if (!switchDailyNotif.Checked) return;

            // A two-step choice: the time picker opens first, seeded from the current expression.
            // Once a time is picked, the recurrence picker opens with the current days. The
            // expression and the displayed text change only inside the second callback.
            new TimePickerFragment(cronDailyExpression.CronExpressionToDate(true), (time) =>
            {
                new RecurrencePickerFragment(cronDailyExpression.CronExpressionToDays(), (recurrenceDays) =>
                {
                    // The expression is rebuilt from the picked time and days. It is sent to the
                    // server only when the user saves.
                    cronDailyExpression = time.ToCronExpression(isRecurrent: true, recurrenceDays);
                    cronDailyNotif.Text = time.DisplayWayDate(this, dayLabel: true, recurrenceDays, CurrentCulture);
                }, CurrentCulture).Show(SupportFragmentManager, RecurrencePickerFragment.TAG);                
            }, CurrentCulture).Show(SupportFragmentManager, TimePickerFragment.TAG);
        }

        private UserNotificationSettings GetNotificationSettings()
        {
            // Builds a fresh object from the current state of the controls rather than modifying
            // the settings that were loaded.
            var notificationSettings = new UserNotificationSettings();

            notificationSettings.DailyNotificationSettings.Enable = switchDailyNotif.Checked;
            notificationSettings.DailyNotificationSettings.CronExpression = cronDailyExpression;
            notificationSettings.DailyNotificationSettings.NotifyOnlyIfBadWeatherCondition = checkboxDailyBadConditionOnly.Checked;

            notificationSettings.OccurrenceStartingSettings.Enable = switchOccurrenceStartingNotif.Checked;

            // The spinner position indexes the value list. For example, position 2 gives 60
            // minutes, which becomes a one-hour TimeSpan.
            int occurrenceStartingDelay = occurrenceStartingDelayValues[spinnerOccurrenceStartingDelay.SelectedItemPosition];
            notificationSettings.OccurrenceStartingSettings.NotifyBeforeDelay = TimeSpan.FromMinutes(occurrenceStartingDelay);

            notificationSettings.OccurrenceStartingSettings.NotifyOnlyIfBadWeatherCondition = checkboxOccurrenceStartingBadConditionOnly.Checked;

            notificationSettings.WayBadConditionSettings.Enable = switchWayBadConditionNotif.Checked;

            // For example, position 5 gives 2880 minutes, which becomes a TimeSpan of two days.
            int wayBadConditionDelay = wayBadConditionDelayValues[spinnerWayBadConditionDelay.SelectedItemPosition];
            notificationSettings.WayBadConditionSettings.NotifyBeforeDelay = TimeSpan.FromMinutes(wayBadConditionDelay);

            return notificationSettings;
        }

        private void BtnSettings_Click(object sender, EventArgs e)
        {
            // Opens the system notification settings screen for this app. The package is passed
            // under two extra names, and the app uid under a third, so the screen can identify the
            // app on different Android versions.
            Intent intent = new Intent();
            intent.SetAction("android.settings.APP_NOTIFICATION_SETTINGS");
            intent.PutExtra("app_package", PackageName);
            intent.PutExtra("app_uid", ApplicationInfo.Uid);
            intent.PutExtra("android.provider.extra.APP_PACKAGE", PackageName); // for Android 8.0 
            StartActivity(intent);
        }

        /// <summary>
        /// async void event handler. The busy indicator is hidden in finally, whether the save
        /// completes or throws.
        /// </summary>
        private async void BtnSave_Click(object sender, EventArgs e)
        {
            ShowBusyIndicator();
            
            SaveNotificationSettingsResponse response;
            try
            {
                // Tracked on every save attempt, before the command is sent.
                Analytics.TrackEvent("Update NotificationSettings");

                // GetNotificationSettings runs inside the try, so a failure while reading the
                // controls also clears the busy indicator.
                response = await VellaTecApplication.Current.ExecuteCommandAsync(
                        new SaveNotificationSettingsCommand(GetNotificationSettings()));
            }
            finally
            {
                HideBusyIndicator();
            }            

            if (response.Success)
            {
                // A long toast confirms success. On failure, the server's error code is passed to
                // NotifyError instead.
                Toast.MakeText(this, Resource.String.info_notification_settings_saved, ToastLength.Long).Show();
            }
            else
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
            }
        }
    }
}
