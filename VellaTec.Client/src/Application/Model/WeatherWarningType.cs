namespace VellaTec.Client.Application.Model
{
    /// <summary>
    /// Ordered from the least to the most serious: the worst of several is the highest value.
    /// </summary>
    public enum WeatherWarningType
    {
        None,
        Clear = None,
        Warmer,
        Colder,
        BrokenCloud,
        Cloudy,
        Precipitation,
        Rain = Precipitation,
        Extreme
    }
}
