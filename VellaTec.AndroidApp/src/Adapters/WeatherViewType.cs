namespace VellaTec.AndroidApp.Adapters
{
    /// <summary>
    /// Stored by name in PREFERENCE_WEATHER_VIEW; Overview is the default when none is stored.
    /// </summary>
    public enum WeatherViewType
    {
        Overview = 0,
        Detail,
        Historical
    }
}
