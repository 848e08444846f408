namespace Melmedex.Artemis.Module.Contracts.Providers
{
    /// <summary>
    /// A module's registration with the server.
    /// </summary>
    public interface IModuleRegistration
    {
        /// <summary>
        /// The module's identifier.
        /// </summary>
        string Identifier { get; }
    }
}
