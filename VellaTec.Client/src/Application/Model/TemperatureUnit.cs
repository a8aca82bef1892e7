/*
 * Temperature units; LogoutCommandHandler pairs each one with every distance unit to build cache
 * keys.
 */
namespace VellaTec.Client.Application.Model
{
    public enum TemperatureUnit
    {
        Celsius,
        Fahrenheit
    }
}
