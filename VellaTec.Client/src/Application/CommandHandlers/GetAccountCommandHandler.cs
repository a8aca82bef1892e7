/*
 * A MediatR handler that fetches an account by user ID and partition ID through the account
 * service and returns its GetAccountResponse unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class GetAccountCommandHandler : IRequestHandler<GetAccountCommand, GetAccountResponse>
    {
        private readonly IMeltevelAccountService accountService;

        public GetAccountCommandHandler(IMeltevelAccountService accountService)
        {
            this.accountService = accountService;
        }

        public async Task<GetAccountResponse> Handle(GetAccountCommand request, CancellationToken cancellationToken)
        {
            // Both IDs come from the command as given; no signed-in user is filled in here.
            return await accountService.GetAccountAsync(request.UserId, request.PartitionId);
        }
    }
}
