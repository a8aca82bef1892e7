/*
 * Application entry point: Initialize must run before Current is used, since it builds an Autofac
 * container from the mediator and application modules plus options for the API and Google
 * settings, loads preferences, and stores the instance in Current. Commands go through MediatR,
 * and validation failures are turned into failed responses. The remaining helpers resolve a
 * service from the container on each call.
 */
using Autofac;
using MediatR;
using System.Reflection;
using System.Threading.Tasks;
using VellaTec.Client.Infrastructure.DependencyModules;
using Microsoft.Extensions.Options;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using Microsoft.Extensions.DependencyInjection;
using FluentValidation;
using System;
using System.Linq;
using Autofac.Extensions.DependencyInjection;

namespace VellaTec.Client
{
    public class VellaTecApplication
    {
        private readonly IContainer container;   
        private readonly IMediator mediator;

        public VellaTecApplication(IContainer container)
        {
            this.container = container;  
            // Resolved once here and reused for every command.
            mediator = this.container.Resolve<IMediator>(); 
        }

        public static void Initialize(Assembly appAssembly, VellaTecConfiguration meltevelConfiguration, string googleApiKey)
        {
            var services = new ServiceCollection();
            // Only these three fields are copied; any other VellaTecConfiguration property keeps
            // its default in the options instance.
            services.Configure<VellaTecConfiguration>(config =>
            {
                config.ApiUrl = meltevelConfiguration.ApiUrl;
                config.ApiGoogleOAuthClientId = meltevelConfiguration.ApiGoogleOAuthClientId;
                config.StvSecret = meltevelConfiguration.StvSecret;
            });           
            services.Configure<GoogleConfiguration>(config =>
            {
                config.ApiKey = googleApiKey;
            });

            var builder = new ContainerBuilder();
            builder.RegisterModule(new MediatorModule());
            builder.RegisterModule(new ApplicationModule(appAssembly));
            // Populate copies the ServiceCollection registrations, which here are the options,
            // into the Autofac builder.
            builder.Populate(services);

            var container = builder.Build();

            var preferenceService = container.Resolve<IPreferenceService>();
            // Blocks until preferences are loaded, so services resolved later see initialized
            // values; a failure surfaces wrapped in an AggregateException.
            preferenceService.InitializePreferenceAsync().Wait();

            // Set only after the container is built and preferences are loaded; before that,
            // Current is null.
            Current = new VellaTecApplication(container);
        }

        public static VellaTecApplication Current { get; private set; }

        public async Task<TResponse> ExecuteCommandAsync<TResponse>(IRequest<TResponse> command) where TResponse : IResponse, new()
        {
            try
            {
                return await mediator.Send(command);
            }
            catch(ValidationException vEx)
            {
                TResponse response = new TResponse();
                // Only the first validation error is used; its code string is parsed
                // case-insensitively, and Enum.Parse throws if it matches no ErrorCode member.
                response.ErrorCode = (ErrorCode)Enum.Parse(typeof(ErrorCode), vEx.Errors.First().ErrorCode, true);
                response.Success = false;
                return response;
            }
        }

        public void NotifyError(ErrorCode errorCode)
        {
            container.Resolve<IDeviceService>().NotifyError(errorCode);
        }

        public bool HasNetworkAccess()
        {
            var connectivityService = container.Resolve<IConnectivityService>();
            return connectivityService.HasNetworkAccess();
        }

        public async Task<bool> IsPremiumAsync()
        {
            var accountTokenService = container.Resolve<IAccountTokenService>();
            var accountToken = await accountTokenService.GetAccountTokenAsync();

            // A missing or expired token (GetAccountTokenAsync returns null for both) counts as
            // not premium.
            if (accountToken == null) return false;

            return accountToken.IsPremium;
        }

        public TService Resolve<TService>()
        {
            return container.Resolve<TService>();
        }

        public VellaTecConfiguration GetConfiguration()
        {
            var configuration = container.Resolve<IOptions<VellaTecConfiguration>>();
            return configuration.Value;
        }
    }
}
