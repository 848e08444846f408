using System;
using System.IO;
using Melmedex.Artemis.Module.Contracts.Persistence;
using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Server.Hosting.Persistence
{
    /// <summary>
    /// Represents a temporary directory belonging to the local file-manager instance.
    /// </summary>
    public class LocalTemporaryDirectory : ITemporaryDirectory
    {
        private readonly ILogger _logger;
        private readonly string _path;

        /// <inheritdoc />
        public string Path
        {
            get
            {
                // Made lazily, so a directory whose Path is never read leaves nothing on disk.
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
        /// Constructs an instance of a local temporary directory.
        /// </summary>
        /// <param name="logger">A logger to write into.</param>
        /// <param name="path">The path of the directory.</param>
        public LocalTemporaryDirectory(ILogger logger, string path)
        {
            _logger = logger;
            _path = path;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            try
            {
                // Nothing is deleted unless Path was read at least once. A failed delete is
                // logged, not thrown.
                if (FolderInitialized && !string.IsNullOrEmpty(_path) && Directory.Exists(_path))
                {
                    Directory.Delete(Path, true);
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning("Failed to delete temporary directory at " + Path + " : " + ex.Message);
            }
        }
    }
}
