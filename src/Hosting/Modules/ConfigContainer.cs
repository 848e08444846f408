/*
 * Groups a service collection, a configuration and a module registration into one
 * IConfigContainer; the constructor stores the three arguments unchanged, with no null checks, and
 * the getter-only properties never change afterwards.
 */
using Melmedex.Artemis.Module.Contracts.Providers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Melmedex.Artemis.Server.Hosting.Modules
{
    public class ConfigContainer : IConfigContainer
    {
        public IServiceCollection Services { get; }
        public IConfiguration Configuration { get; }
        public IModuleRegistration Module { get; }

        public ConfigContainer(IServiceCollection services, IConfiguration configuration, IModuleRegistration module)
        {
            Services = services;
            Configuration = configuration;
            Module = module;
        }
    }
}
