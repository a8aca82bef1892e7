/*
 * Requests an account. Both ids default to null, and only PartitionId can be changed after
 * construction.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetAccountCommand : IRequest<GetAccountResponse>
    {
        public GetAccountCommand(int? userId = null, int? partitionId = null)
        {
            UserId = userId;
            PartitionId = partitionId;
        }

        public int? UserId { get; }
        public int? PartitionId { get; set; }
    }
}
