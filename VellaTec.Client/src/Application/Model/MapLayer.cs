/*
 * Map layer choices, numbered from zero in declaration order.
 */
namespace VellaTec.Client.Application.Model
{
    public enum MapLayer
    {
        Radar,
        Rain,
        Cloud
    }
}
