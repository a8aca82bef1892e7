namespace VellaTec.Client.Application.Model
{
    /// <summary>
    /// Ordered from the best to the worst: the worst of several is the highest value.
    /// </summary>
    public enum WeatherCondition
    {
        DrySky,
        Cloudy,
        Rain,
        Snow,
        Storm
    }
}
