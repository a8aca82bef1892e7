/*
 * Base for list results. It derives from List<TItem>, so the response is the item collection
 * itself, and it starts with Success true and NO_ERROR.
 */
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public abstract class ListResponseBase<TItem> : List<TItem>, IResponse
    {
        public ListResponseBase()
        {
            ErrorCode = ErrorCode.NO_ERROR;
            Success = true;
        }

        public bool Success { get; set; }
        public ErrorCode ErrorCode { get; set; }
    }
}
