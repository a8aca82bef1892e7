/*
 * Sends the account's username and social network handles to the account service and returns its
 * reply.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class UpdateAccountCommandHandler : IRequestHandler<UpdateAccountCommand, UpdateAccountResponse>
    {
        private readonly IMeltevelAccountService accountService;

        public UpdateAccountCommandHandler(IMeltevelAccountService accountService)
        {
            this.accountService = accountService;
        }

        public async Task<UpdateAccountResponse> Handle(UpdateAccountCommand request, CancellationToken cancellationToken)
        {
            // The social handles go as named arguments, so their order here need not match the
            // service method's parameter order.
            return await accountService.UpdateAccountAsync(request.Username, facebook: request.Facebook, twitter: request.Twitter, instagram: request.Instagram);
        }
    }
}
