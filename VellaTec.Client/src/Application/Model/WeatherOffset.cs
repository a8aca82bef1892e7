namespace VellaTec.Client.Application.Model
{
    /// <summary>
    /// Weather expected a number of minutes after the occurrence starts.
    /// </summary>
    public class WeatherOffset : Weather
    {
        public int OffsetInMinutes { get; set; }
    }
}
