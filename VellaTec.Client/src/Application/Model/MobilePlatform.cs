/*
 * Mobile platforms; Android is the only value, zero.
 */
namespace VellaTec.Client.Application.Model
{
    public enum MobilePlatform
    {
        Android
    }
}
