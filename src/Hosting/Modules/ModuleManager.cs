using System.Collections.Generic;
using Melmedex.Artemis.Module.Contracts;
using Melmedex.Artemis.Module.Contracts.Providers;
using Melmedex.Artemis.Server.Util;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Unity;

namespace Melmedex.Artemis.Server.Hosting.Modules
{
    /// <summary>
    /// Registers module providers, each with its own child container of the base container.
    /// </summary>
    public class ModuleManager : IModuleManager
    {
        private readonly IUnityContainer _container;
        private readonly IConfiguration _configuration;
        private readonly List<ModuleInstance> _modules = new List<ModuleInstance>();

        /// <summary>
        /// Constructs a module manager.
        /// </summary>
        /// <param name="container">The base container that the module containers are children of.</param>
        /// <param name="configuration">The configuration handed to the modules.</param>
        public ModuleManager(IUnityContainer container, IConfiguration configuration)
        {
            _container = container;
            _configuration = configuration;
        }

        /// <summary>
        /// Lets the provider add its services and builds the module's child container from them.
        /// </summary>
        /// <param name="provider">The module provider.</param>
        /// <param name="logger">A logger to log into.</param>
        public void RegisterProvider(IModuleProvider provider, ILogger logger)
        {
            var registration = new ModuleRegistration(provider.Identifier);
            var services = new ServiceCollection();
            provider.ConfigureServices(new ConfigContainer(services, _configuration, registration));

            IUnityContainer container = _container.WrapChildServiceProviderContainer(services);
            _modules.Add(new ModuleInstance(provider.Identifier, container, registration, provider.GetType().Assembly));
            logger.LogInformation("Registered module " + provider.Identifier + " from assembly " + provider.GetType().Assembly.FullName);
        }

        /// <summary>
        /// Registers each module's container for its assembly with the controller activator.
        /// </summary>
        /// <param name="manager">The controller activator's manager.</param>
        /// <param name="logger">A logger to log into.</param>
        public void FinalizeRegistrations(ModuleControllerActivator.Manager manager, ILogger logger)
        {
            foreach (ModuleInstance module in _modules)
            {
                manager.RegisterSubContainer(module.Assembly, module.Container);
            }
            logger.LogInformation("Finalized " + _modules.Count + " module registrations");
        }
    }
}
