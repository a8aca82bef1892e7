/*
 * Visibility levels, from Private at zero to Public at two.
 */
namespace VellaTec.Client.Application.Model
{
    public enum WayVisibility
    {
        Private,
        Friends,
        Public
    }
}
