using Melmedex.Artemis.Module.Contracts.Providers;

namespace Melmedex.Artemis.Server.Hosting.Modules
{
    /// <summary>
    /// A module's registration with the server.
    /// </summary>
    public class ModuleRegistration : IModuleRegistration
    {
        /// <inheritdoc />
        public string Identifier { get; }

        /// <summary>
        /// Constructs a registration for the module with the given identifier.
        /// </summary>
        /// <param name="identifier">The module's identifier.</param>
        public ModuleRegistration(string identifier)
        {
            Identifier = identifier;
        }
    }
}
