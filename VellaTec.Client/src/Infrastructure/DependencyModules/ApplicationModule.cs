/*
 * Registers every type assignable to IService from two assemblies: the one that declares IService
 * and the one passed to the constructor. Each becomes a single shared instance under each
 * interface it implements.
 */
using System.Reflection;
using Autofac;
using VellaTec.Client.Services;

namespace VellaTec.Client.Infrastructure.DependencyModules
{
    /// <summary>
    /// Dependency injection module that registers application services.
    /// </summary>
    public class ApplicationModule : Autofac.Module
    {
        private readonly Assembly appAssembly;
        public ApplicationModule(Assembly appAssembly)
        {
            this.appAssembly = appAssembly;
        }
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterAssemblyTypes(typeof(IService).GetTypeInfo().Assembly)
                .Where(t => typeof(IService).IsAssignableFrom(t))
                .AsImplementedInterfaces()
                .SingleInstance();

            // These are registered after the library's own types, so where both assemblies
            // implement the same interface, Autofac resolves this assembly's type, because the
            // last registration wins.
            builder.RegisterAssemblyTypes(this.appAssembly)
                .Where(t => typeof(IService).IsAssignableFrom(t))
                .AsImplementedInterfaces()
                .SingleInstance();
        }
    }
}
