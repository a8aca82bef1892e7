/*
 * Base for single-object results; every instance starts with Success true and NO_ERROR unless they
 * are set afterwards.
 */
namespace VellaTec.Client.Application.Model
{
    public abstract class ResponseBase : IResponse
    {
        public ResponseBase()
        {
            Success = true;
            ErrorCode = ErrorCode.NO_ERROR;
        }

        public bool Success { get; set; }
        public ErrorCode ErrorCode { get; set; }
    }
}
