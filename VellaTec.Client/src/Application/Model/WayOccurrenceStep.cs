using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    /// <summary>
    /// A step of an occurrence with the weather expected there at each offset.
    /// </summary>
    public class WayOccurrenceStep : DirectionStep
    {
        public List<WeatherOffset> WeatherCollection { get; set; }
    }
}
