namespace VellaTec.Client.Application.Model
{
    public enum WayType
    {
        // From a departure to an arrival.
        OneWay,
        Itinerary = OneWay,
        // Around a circle, back to the start.
        Roundtrip,
        Walking = Roundtrip
    }
}
