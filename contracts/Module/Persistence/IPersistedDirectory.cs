using System;

namespace Melmedex.Artemis.Module.Contracts.Persistence
{
    /// <summary>
    /// A folder that holds an operation's persisted data.
    /// </summary>
    public interface IPersistedDirectory
    {
        /// <summary>
        /// The operation id.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The module that owns the folder.
        /// </summary>
        ModuleIdentifier ModuleType { get; }

        /// <summary>
        /// The full path of the folder.
        /// </summary>
        string Path { get; }
    }
}
