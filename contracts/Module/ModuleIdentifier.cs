namespace Melmedex.Artemis.Module.Contracts
{
    /// <summary>
    /// Identifies a module; its name is the module's folder name under the data folder.
    /// </summary>
    public enum ModuleIdentifier
    {
        /// <summary>
        /// The general system module.
        /// </summary>
        GeneralSystem
    }
}
