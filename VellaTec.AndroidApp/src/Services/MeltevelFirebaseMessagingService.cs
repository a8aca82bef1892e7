/*
 * Receives Firebase push messages and new registration tokens, and turns the messages into system
 * notifications. OnMessageReceived checks the data payload, parses the notification type and
 * passes the JSON body to MessageReceived, which deserializes it into the matching model and calls
 * one of four builders. The builders make title and text from localized resources and the user's
 * temperature unit, then all of them end in SendNotification, which posts a group summary and a
 * single notification. New tokens are sent to the server through an application command.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Content.Res;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Extensions;
using VellaTec.Client;
using VellaTec.AndroidApp.Activities;
using Firebase.Messaging;
using AndroidX.Core.App;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client.Services;
using System;
using System.Threading;
using Newtonsoft.Json;

namespace VellaTec.AndroidApp.Services
{
    /// <summary>
    /// Meltevel firebase messaging service.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MeltevelFirebaseMessagingService : FirebaseMessagingService
    {
        /// <summary>
        /// Raises the message received event.
        /// </summary>
        /// <param name="message">Message.</param>
        public override void OnMessageReceived(RemoteMessage message)
        {
            // Only data payloads holding both keys are handled; any other message, including one
            // with only a notification payload, is ignored here.
            if (message.Data.ContainsKey("message") && message.Data.ContainsKey("notification"))
            {
                // Parsing ignores case, so "dailyforecast" matches DailyForecast; Enum.TryParse
                // also accepts numeric strings, and a type that fails to parse is dropped without
                // notice.
                if (Enum.TryParse<NotificationType>(message.Data["notification"], true, out var notificationType))
                {
                    // The raw "message" value is passed on unparsed; its JSON shape depends on the
                    // notification type.
                    MessageReceived(notificationType, message.Data["message"], message);
                }
            }
        }

        // Each case deserializes the body into the model for that type; a type with no case here
        // posts no notification.
        private void MessageReceived(NotificationType notificationType, string messageBody, RemoteMessage message)
        {
            switch (notificationType)
            {
                case NotificationType.OccurrenceStarting:
                    var notification = JsonConvert.DeserializeObject<OccurrenceStartingNotification>(messageBody);
                    SendOccurrenceStartingNotification(notification);
                break;
                case NotificationType.DailyForecast:
                    var dailyNotification = JsonConvert.DeserializeObject<DailyNotification>(messageBody);
                    SendDailyNotification(dailyNotification);
                break;
                case NotificationType.WayBadCondition:
                    var wayNotification = JsonConvert.DeserializeObject<WayBadConditionNotification>(messageBody);
                    SendWayBadConditionNotification(wayNotification);
                break;
                case NotificationType.GlobalMessage:
                    var globalMessageNotification = JsonConvert.DeserializeObject<GolbalMessageNotification>(messageBody);
                    SendGlobalMessageNotification(globalMessageNotification);
                break;
            }
        }

        /// <summary>
        /// Raises the new token event.
        /// </summary>
        /// <param name="token">Token.</param>
        public override void OnNewToken(string token)
        {
            SendRegistrationToServer(token);
        }

        // async void because it is started from the OnNewToken override, which cannot await; the
        // override returns before the command completes.
        private async void SendRegistrationToServer(string token)
        {
            // Registration is passed to the application's command pipeline with the new token, so
            // the server learns the address used for later pushes.
            await VellaTecApplication.Current.ExecuteCommandAsync(new RegisterDeviceCommand(token));
        }

        // Builds a daily forecast notification: the title depends only on whether the forecast is
        // bad weather, and the text holds temperature, condition and precipitation.
        private async void SendDailyNotification(DailyNotification notification)
        {
            var preferenceService = VellaTecApplication.Current.Resolve<IPreferenceService>();
            // Resources in the app's chosen language, used for every string below, so the
            // notification follows that language and not the system one.
            var ressource = ApplicationContext.SetLanguageResources();
            
            // The weather icon is used as the small icon of the individual notification, while the
            // group summary keeps the app icon.
            var icon = notification.WeatherCondition.GetWeatherImageRessourceId(true);
            var title = string.Empty;

            if (notification.BadWeatherCondition)
            {
                title = ressource.GetString(Resource.String.daily_notification_message_for_bad_weather);
            }
            else
            {
                title = ressource.GetString(Resource.String.daily_notification_message_for_good_weather);
            }
            var conditionText = ressource.GetString(notification.WeatherCondition.GetWeatherStringRessourceId());

            // The await comes before the temperature text is formatted, so the unit check below
            // sees the stored preference.
            var temperatureUnit = await preferenceService.GetTemperatureUnitAsync();
            // The cast truncates toward zero, so 21.7 shows as "21 °C" and -3.8 as "-3 °C".
            var temperatureText = string.Format("{0} °C", (int)notification.Temperature);

            // Only Fahrenheit changes the text; every other unit keeps the Celsius string built
            // above.
            if (temperatureUnit == TemperatureUnit.Fahrenheit)
            {
                temperatureText = string.Format("{0} °F", (int)notification.Temperature.ToFahrenheit());
            }
            string precipitationText = string.Format("{0} : {1} %", ressource.GetString(Resource.String.weather_precipitation_probality), (int)notification.PrecipitationProb);
            // Text has the form "<temperature> - <condition>. <label> : <percent> %", for example
            // "21 °C - <condition>. <label> : 40 %".
            var text = temperatureText + " - " + conditionText + ". " + precipitationText;

            // Posted on the same channel and group id as the occurrence-starting notifications, so
            // both kinds share one summary entry.
            SendNotification(icon, title, text, "OccurrenceStartingNotification", Resource.String.group_occurence_notification);
        }

         private async void SendOccurrenceStartingNotification(OccurrenceStartingNotification notification)
        {
            var preferenceService = VellaTecApplication.Current.Resolve<IPreferenceService>();
            var ressource = ApplicationContext.SetLanguageResources();

            var startText = ressource.GetString(Resource.String.proposition_ride_starting);
            // StartDate holds Unix seconds; for example 1700000000 becomes a UTC offset of zero,
            // and ToTimeStringLocal formats it with the current thread culture.
            var startDate = DateTimeOffset.FromUnixTimeSeconds(notification.StartDate).ToUniversalTime();

            var icon = notification.WeatherCondition.GetWeatherImageRessourceId(true);
            // Title is "<way name> <starting text> <time>", with the time from the converted start
            // date.
            var title = notification.WayName + " " + startText + " " + startDate.ToTimeStringLocal(Thread.CurrentThread.CurrentCulture);
            var conditionText = ressource.GetString(notification.WeatherCondition.GetWeatherStringRessourceId());

            var temperatureUnit = await preferenceService.GetTemperatureUnitAsync();
            var temperatureText = string.Format("{0} °C", (int)notification.Temperature);

            if (temperatureUnit == TemperatureUnit.Fahrenheit)
            {
                temperatureText = string.Format("{0} °F", (int)notification.Temperature.ToFahrenheit());
            }
            string precipitationText = string.Format("{0} : {1} %", ressource.GetString(Resource.String.weather_precipitation_probality), (int)notification.PrecipitationProb);
            var text = temperatureText + " - " + conditionText + ". " + precipitationText;

            SendNotification(icon, title, text, "OccurrenceStartingNotification", Resource.String.group_occurence_notification);
        }

         private async void SendWayBadConditionNotification(WayBadConditionNotification notification)
        {
            var preferenceService = VellaTecApplication.Current.Resolve<IPreferenceService>();
            var ressource = ApplicationContext.SetLanguageResources();

            var startText = ressource.GetString(Resource.String.proposition_ride_starting);
            var startDate = DateTimeOffset.FromUnixTimeSeconds(notification.StartDate).ToUniversalTime();

            var icon = notification.WeatherCondition.GetWeatherImageRessourceId(true);
            // The localized title string is a format that takes the start date first and the start
            // time second.
            var title = string.Format(ressource.GetString(Resource.String.notification_title_for_way_badcondition), startDate.ToDateStringLocal(Thread.CurrentThread.CurrentCulture),  startDate.ToTimeStringLocal(Thread.CurrentThread.CurrentCulture));
            var conditionText = ressource.GetString(notification.WeatherCondition.GetWeatherStringRessourceId());

            var temperatureUnit = await preferenceService.GetTemperatureUnitAsync();
            var temperatureText = string.Format("{0} °C", (int)notification.Temperature);

            if (temperatureUnit == TemperatureUnit.Fahrenheit)
            {
                temperatureText = string.Format("{0} °F", (int)notification.Temperature.ToFahrenheit());
            }
            string precipitationText = string.Format("{0} : {1} %", ressource.GetString(Resource.String.weather_precipitation_probality), (int)notification.PrecipitationProb);
            var text = temperatureText + " - " + conditionText + ". " + precipitationText;

            // Uses its own channel and group, so bad-condition alerts get a summary apart from the
            // other notifications.
            SendNotification(icon, title, text, "WayBadConditionNotification", Resource.String.group_way_badcondition_notification);
        }

        private void SendGlobalMessageNotification(GolbalMessageNotification notification)
        {
            var preferenceService = VellaTecApplication.Current.Resolve<IPreferenceService>();
            var ressource = ApplicationContext.SetLanguageResources();

            var culturename= ressource.GetCurrentCulture().Name.ToLower();
            // Global messages always use the app icon and the English title and text, whatever the
            // chosen language.
            var icon = Resource.Mipmap.icon;
            var title = notification.TitleEn;
            var text = notification.TextEn;
            SendNotification(icon, title, text, "OccurrenceStartingNotification", Resource.String.group_occurence_notification);
        }

        // channelId also serves as the group key, and groupId is the notification id of the
        // summary, so each new summary under the same groupId replaces the one before.
        private void SendNotification(int icon, string title, string text, string channelId, int groupId)
        {
            var notificationIntent = new Intent(this, typeof(MainActivity));
            notificationIntent.AddFlags(ActivityFlags.ClearTop);
            // Request code 0 means every notification here shares one pending intent, so it is not
            // one-shot: each notification still opens the app after another was tapped.
            var pendingIntent = PendingIntent.GetActivity(this, 0, notificationIntent, PendingIntentFlags.Immutable);
            // Decoded on each call and used as the wearable background of both notifications.
            var bitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.testbg);

            // Group summary with the app icon; it has no content intent, so only the individual
            // notification carries the tap action.
            var firstSummaryNotification =
                new Android.App.Notification.Builder(this, channelId)
                    .SetSmallIcon(Resource.Mipmap.icon)
                    .SetContentTitle(title)
                    .SetContentText(text)
                    .SetAutoCancel(true)
                    .SetGroupSummary(true)
                    .SetGroup(channelId)
                    .Extend(new Android.App.Notification.WearableExtender().SetBackground(bitmap));


            // The individual notification carries the specific icon and the tap intent, and
            // SetShowWhen(false) hides its timestamp.
            var notificationBuilder = new Android.App.Notification.Builder(this, channelId)
                .SetContentTitle(title)
                .SetSmallIcon(icon)
                .SetContentText(text)
                .SetAutoCancel(true)
                .SetShowWhen(false)
                .SetContentIntent(pendingIntent)
                .SetGroup(channelId)
                .Extend(new Android.App.Notification.WearableExtender().SetBackground(bitmap));

            var notificationManager = NotificationManager.FromContext(this);
            // The summary is posted first under the fixed groupId.
            notificationManager.Notify(groupId, firstSummaryNotification.Build());

            // A random id from 0 to 9999 for each notification, so a new notification normally
            // appears next to earlier ones instead of replacing them.
            notificationManager.Notify(new System.Random().Next(0,10000), notificationBuilder.Build());
        }
    }
}
