/*
 * A preferred PlaceSummary plus a flag telling whether it was entered manually.
 */
namespace VellaTec.Client.Application.Model
{
    public class PlacePreference
    {
        public PlaceSummary Place { get; set; }
        public bool IsManuallyEntered { get; set; }
    }
}
