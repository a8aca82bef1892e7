/*
 * Kilometers and Km are aliases of Kilometer, with the same value.
 */
namespace VellaTec.Client.Application.Model
{
    public enum DistanceUnit
    {
        Kilometer,
        Kilometers = Kilometer,
        Km = Kilometer,
        Mile
    }
}
