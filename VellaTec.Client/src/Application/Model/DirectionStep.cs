namespace VellaTec.Client.Application.Model
{
    public class DirectionStep
    {
        public GeoCoordinate Location { get; set; }
        /// <summary>
        /// From the previous step; null for the first one.
        /// </summary>
        public Distance Distance { get; set; }
    }
}
