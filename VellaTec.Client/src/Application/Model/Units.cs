/*
 * The temperature and distance unit pair that a forecast or occurrence is expressed in.
 */
namespace VellaTec.Client.Application.Model
{
    public class Units
    {
        public TemperatureUnit TemperatureUnit { get; set; }
        public DistanceUnit DistanceUnit { get; set; }
    }
}
