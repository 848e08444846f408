using System;
using System.IO;
using Melmedex.Artemis.Module.Contracts;
using Melmedex.Artemis.Module.Contracts.Persistence;

namespace Melmedex.Artemis.Server.Hosting.Persistence
{
    /// <summary>
    /// Represents a directory persisted by the local file-manager.
    /// </summary>
    public class LocalPersistedDirectory : IPersistedDirectory
    {
        private readonly string _path;

        /// <inheritdoc />
        public Guid Id { get; }

        /// <inheritdoc />
        public ModuleIdentifier ModuleType { get; }

        /// <inheritdoc />
        public string Path
        {
            get
            {
                // The folder is made on the first read of Path, and later reads skip the disk
                // call.
                if (!FolderInitialized)
                {
                    Directory.CreateDirectory(_path);
                    FolderInitialized = true;
                }
                return _path;
            }
        }

        /// <summary>
        /// Whether the file-system folder at the <see cref="Path"/> has been created.
        /// </summary>
        public bool FolderInitialized { get; private set; }

        /// <summary>
        /// Constructs an instance of a local persisted directory.
        /// </summary>
        /// <param name="path">The full path to the directory.</param>
        /// <param name="moduleType">The module type associated with the directory.</param>
        /// <param name="id">The identifier of the directory.</param>
        public LocalPersistedDirectory(string path, ModuleIdentifier moduleType, Guid id)
        {
            _path = path;
            Id = id;
            ModuleType = moduleType;
        }
    }
}
