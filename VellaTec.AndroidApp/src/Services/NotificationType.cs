namespace VellaTec.AndroidApp.Services
{
    /// <summary>
    /// Value of the "notification" key of a push message, parsed by name.
    /// </summary>
    public enum NotificationType
    {
        OccurrenceStarting,
        DailyForecast,
        WayBadCondition,
        GlobalMessage
    }
}
