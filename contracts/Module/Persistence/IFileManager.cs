using System;
using System.Collections.Generic;
using System.IO;

namespace Melmedex.Artemis.Module.Contracts.Persistence
{
    /// <summary>
    /// Manages the persisted and temporary folders of the modules.
    /// </summary>
    public interface IFileManager : IDisposable
    {
        /// <summary>
        /// The root folder of the persisted data.
        /// </summary>
        string RootPersistenceDirectory { get; }

        /// <summary>
        /// The root folder of the temporary folders.
        /// </summary>
        string RootTempDirectory { get; }

        /// <summary>
        /// Creates the persisted folder of an operation; throws if it already exists.
        /// </summary>
        IPersistedDirectory CreatePersisted(ModuleIdentifier moduleType, Guid operationId);

        /// <summary>
        /// Creates a temporary folder.
        /// </summary>
        ITemporaryDirectory CreateTemporary();

        /// <summary>
        /// Gets the persisted folder of an operation if it exists.
        /// </summary>
        bool TryGetPersisted(ModuleIdentifier moduleType, Guid operationId, out IPersistedDirectory? fileManager);

        /// <summary>
        /// Deletes the persisted folder of an operation; returns whether it existed.
        /// </summary>
        bool DeletePersistedData(ModuleIdentifier moduleType, Guid operationId);

        /// <summary>
        /// Gets the ids of a module's persisted folders.
        /// </summary>
        IEnumerable<Guid> GetAllPersistedIds(ModuleIdentifier moduleType);

        /// <summary>
        /// Writes the persisted data as a zip archive into the stream.
        /// </summary>
        void Archive(Stream archiveStream);

        /// <summary>
        /// Replaces the persisted data with the zip archive in the stream.
        /// </summary>
        void Unarchive(Stream archiveStream);
    }
}
