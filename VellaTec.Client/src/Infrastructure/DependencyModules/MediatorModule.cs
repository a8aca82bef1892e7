/*
 * Autofac module that wires MediatR. It registers MediatR's own types, the closed request handlers
 * and validators found in the assemblies of IsUserConnectedCommandHandler and
 * CreateWalkingCommandValidator, and a ServiceFactory that MediatR resolves them through. It also
 * registers ValidatorBehavior as an open-generic pipeline behavior, so it applies to every request
 * type.
 */
using System.Reflection;
using Autofac;
using VellaTec.Client.Application.CommandHandlers;
using VellaTec.Client.Application.Validators;
using MediatR;
using VellaTec.Client.Application.Behaviors;
using FluentValidation;

namespace VellaTec.Client.Infrastructure.DependencyModules
{
    public class MediatorModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Mediator
            builder
                .RegisterAssemblyTypes(typeof(IMediator).GetTypeInfo().Assembly)
                .AsImplementedInterfaces();

            // Request handlers
            builder
                .RegisterAssemblyTypes(typeof(IsUserConnectedCommandHandler).GetTypeInfo().Assembly)
                .AsClosedTypesOf(typeof(IRequestHandler<,>));

            // Request Validators
            builder
                .RegisterAssemblyTypes(typeof(CreateWalkingCommandValidator).GetTypeInfo().Assembly)
                .AsClosedTypesOf(typeof(IValidator<>));

            // The context passed to this lambda can't be used after it returns, so a lasting
            // IComponentContext is resolved and captured. TryResolve returns null for unregistered
            // types instead of throwing.
            builder.Register<ServiceFactory>(context =>
            {
                var c = context.Resolve<IComponentContext>();
                return t => c.TryResolve(t, out var o) ? o : null;
            });

            builder
                .RegisterGeneric(typeof(ValidatorBehavior<,>))
                .As(typeof(IPipelineBehavior<,>));
        }
    }
}
