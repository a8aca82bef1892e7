/*
 * Declares the account contract among the Meltevel API services: reading an account,
 * authenticating by password or by code, refreshing a token, updating the username and social
 * fields, and sending a purchase, each as an awaitable call returning a response object.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public interface IMeltevelAccountService : IMeltevelApiService
    {
        Task<GetAccountResponse> GetAccountAsync(int? userId, int? partitionId);

        Task<AuthenticateResponse> AuthenticateAsync(string username, string password);

        Task<AuthenticateResponse> GAuthenticateAsync(string authCode);

        Task<AuthenticateResponse> RefreshToken();

        Task<UpdateAccountResponse> UpdateAccountAsync(string username, string facebook, string twitter, string instagram);

        Task<SendPurchaseResponse> PurchaseAsync(PurchaseToken token);
    }
}
