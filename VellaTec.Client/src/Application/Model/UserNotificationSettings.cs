/*
 * Settings for three kinds of notification, each off by default through NotificationSettingsBase.
 * UserNotificationSettings groups them and creates all three in its constructor, so none of them
 * start null.
 */
using System;

namespace VellaTec.Client.Application.Model
{
    public class DailyNotificationSettings : NotificationSettingsBase
    {
        public DailyNotificationSettings()
        {
            // Standard cron fields: minute 0, hour 8, days of week 1 to 5, that is 08:00 Monday to
            // Friday. By default it notifies only on bad-weather days.
            CronExpression = "0 8 * * 1,2,3,4,5";
            NotifyOnlyIfBadWeatherCondition = true;
        }

        public string CronExpression { get; set; }
        public bool NotifyOnlyIfBadWeatherCondition { get; set; }
    }

    public abstract class NotificationSettingsBase
    {
        public NotificationSettingsBase()
        {
            // Runs before each derived constructor, so every settings type starts disabled.
            Enable = false;
        }

        public bool Enable { get; set; }
    }

    public class OccurrenceStartingNotificationSettings : NotificationSettingsBase
    {
        public OccurrenceStartingNotificationSettings()
        {
            // By default it notifies one hour ahead, whatever the weather.
            NotifyBeforeDelay = TimeSpan.FromHours(1);
            NotifyOnlyIfBadWeatherCondition = false;
        }

        public TimeSpan NotifyBeforeDelay { get; set; }
        public bool NotifyOnlyIfBadWeatherCondition { get; set; }
    }

    public class UserNotificationSettings
    {
        public UserNotificationSettings()
        {
            DailyNotificationSettings = new DailyNotificationSettings();
            OccurrenceStartingSettings = new OccurrenceStartingNotificationSettings();
            WayBadConditionSettings = new WayBadConditionNotificationSettings();
        }

        public DailyNotificationSettings DailyNotificationSettings { get; set; }
        public OccurrenceStartingNotificationSettings OccurrenceStartingSettings { get; set; }
        public WayBadConditionNotificationSettings WayBadConditionSettings { get; set; }
    }

    public class WayBadConditionNotificationSettings : NotificationSettingsBase
    {
        public WayBadConditionNotificationSettings()
        {
            // Defaults to one day ahead; this type has no bad-weather-only flag.
            NotifyBeforeDelay = TimeSpan.FromDays(1);
        }

        public TimeSpan NotifyBeforeDelay { get; set; }
    }
}
