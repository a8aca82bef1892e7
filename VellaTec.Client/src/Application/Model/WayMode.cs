namespace VellaTec.Client.Application.Model
{
    public enum WayMode
    {
        Bike,
        Bicycle = Bike,
        Bicycling = Bike,
        Cycling = Bike,
        Walking,
        Walk = Walking,
        Footway = Walking,
        MotorCycle,
        Motorcycle = MotorCycle,
        KickScooter,
        Car,
        Golf,
        // Not a way: the mode shown on the forecast card.
        Forecast
    }
}
