using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Melmedex.Artemis.Module.Contracts.Providers
{
    /// <summary>
    /// What a module gets to configure itself: its services, the configuration and its registration.
    /// </summary>
    public interface IConfigContainer
    {
        /// <summary>
        /// The module's own services.
        /// </summary>
        IServiceCollection Services { get; }

        /// <summary>
        /// The server's configuration.
        /// </summary>
        IConfiguration Configuration { get; }

        /// <summary>
        /// The module's registration.
        /// </summary>
        IModuleRegistration Module { get; }
    }
}
