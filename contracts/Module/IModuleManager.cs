namespace Melmedex.Artemis.Module.Contracts
{
    /// <summary>
    /// Manages the registered modules.
    /// </summary>
    public interface IModuleManager
    {
    }
}
