/*
 * Success flag and error code shared by the replies.
 */
namespace VellaTec.Client.Application.Model
{
    public interface IResponse
    {
        bool Success { get; set; }
        ErrorCode ErrorCode { get; set; }
    }
}
