namespace Melmedex.Artemis.Module.Contracts.Providers
{
    /// <summary>
    /// Provides a module to the server.
    /// </summary>
    public interface IModuleProvider
    {
        /// <summary>
        /// The module's identifier.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Adds the module's own services.
        /// </summary>
        /// <param name="container">The module's services, configuration and registration.</param>
        void ConfigureServices(IConfigContainer container);
    }
}
