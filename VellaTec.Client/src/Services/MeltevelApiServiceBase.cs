/*
 * Binds the generic API base to this backend: it builds baseUri from the configured ApiUrl plus
 * "/api/{Version}/", takes bearer tokens from the account token service, and always redirects to
 * the splash screen on a 401.
 */
using VellaTec.Client.Application.Model;
using Microsoft.Extensions.Options;
using System;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public abstract class MeltevelApiServiceBase : ApiServiceBase, IMeltevelApiService
    {
        private readonly IAccountTokenService accountTokenService;

        /// <summary>
        /// Read inside the constructor, so an override runs before the subclass's own fields are
        /// set and must not depend on them.
        /// </summary>
        protected virtual string Version
        {
            get { return "v1"; }
        }

        public MeltevelApiServiceBase(IOptions<VellaTecConfiguration> configuration, IConnectivityService connectivityService, IDeviceService deviceService, IAccountTokenService accountTokenService, IStorageService storageService) : base(connectivityService, deviceService, storageService)
        {
            this.accountTokenService = accountTokenService;
            // The trailing slash keeps the version segment when relative paths are resolved:
            // ApiUrl X gives X/api/v1/.
            baseUri = new Uri(configuration.Value.ApiUrl + "/api/" + Version + "/");
        }

        protected override async Task<AccountToken> GetTokenAsync()
        {
            return await accountTokenService.GetAccountTokenAsync();
        }

        protected override bool RedirectOnUnauthorizedAccess
        {
            get { return true; }
        }
    }  
}
