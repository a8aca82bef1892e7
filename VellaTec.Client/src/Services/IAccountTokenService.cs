using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public interface IAccountTokenService : IService
    {
        /// <summary>
        /// Null when no token is stored or the stored one has expired.
        /// </summary>
        Task<AccountToken> GetAccountTokenAsync();

        Task RemoveAccountTokenAsync();

        Task SetAccountTokenAsync(string token, long expires, bool isPremium);
    }
}
