using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Melmedex.Artemis.Data.Contracts.Util;
using Melmedex.Artemis.Module.Contracts;
using Melmedex.Artemis.Module.Contracts.Persistence;
using Melmedex.Artemis.Server.Util;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Melmedex.Artemis.Server.Hosting.Persistence
{
    /// <summary>
    /// Manages a working directory on local disk.
    /// </summary>
    public class LocalFileManager : IFileManager
    {
        /// <summary>
        /// Its paths are made absolute and created in the constructor, and later members rely on
        /// both.
        /// </summary>
        private readonly LocalFileManagerOptions _options;

        private readonly ILogger _logger;

        /// <inheritdoc />
        public string RootPersistenceDirectory => _options.DataPath!;

        /// <inheritdoc />
        public string RootTempDirectory => _options.TempPath!;

        /// <summary>
        /// Adds services that enable the local file manager.
        /// </summary>
        /// <param name="services">The service collection to coalesce them into.</param>
        /// <param name="configuration">Configuration to load settings from.</param>
        public static void AddAsService(IServiceCollection services, IConfiguration configuration) 
        {
            services.Configure<LocalFileManagerOptions>(configuration.GetSection(LocalFileManagerOptions.DirectoryService));
            services.AddSingleton<IFileManager, LocalFileManager>();
        }

        /// <summary>
        /// Constructs an instance of a file managed by a local directory.
        /// </summary>
        /// <param name="options">Options that control how the local file manager works.</param>
        /// <param name="logger">A logger to log into.</param>
        public LocalFileManager(IOptions<LocalFileManagerOptions> options, ILogger<LocalFileManager> logger)
        {
            // Both defaults share one timestamp, so the Temp and Unsaved folders of one run have
            // the same name, e.g. "2024-3-5 14_02_07_1234567".
            _options = options.Value ?? new LocalFileManagerOptions();
            _logger = logger;

            string timestamp = DateTime.Now.ToString("yyyy-M-d HH_mm_ss_fffffff");
            
            if (string.IsNullOrEmpty(_options.TempPath)) 
            {
                _options.TempPath  = Path.Combine(Path.GetTempPath(), "ArtemisLite", "Temp", timestamp);
                logger.LogDebug("Temp Path not set, defaulted to " + _options.TempPath);
            }
            
            if (string.IsNullOrEmpty(_options.DataPath)) 
            {
                _options.DataPath = Path.Combine(Path.GetTempPath(), "ArtemisLite", "Unsaved", timestamp);
                logger.LogDebug("Persistence Path not set, defaulted to " + _options.DataPath);
            }
            
            // Store paths as absolute paths, so we cannot be fooled if the working directory changes
            _options.DataPath = Path.GetFullPath(_options.DataPath);
            // After this both paths are absolute and exist on disk.
            _options.TempPath = Path.GetFullPath(_options.TempPath);

            Directory.CreateDirectory(_options.DataPath);
            Directory.CreateDirectory(_options.TempPath);
            
            // Set the environment variable "TEMP" to the temporary directory specified by the file manager.
            Environment.SetEnvironmentVariable("TEMP", _options.TempPath);
        }

        /// <summary>
        /// Returns the database root path.
        /// </summary>
        /// <returns>The database root.</returns>
        public virtual IPersistedDirectory GetDatabaseRoot()
        {
            // The database folder sits under the persistence root in "Data" and is made on each
            // call.
            string dbDir = Path.Combine(RootPersistenceDirectory, "Data");
            Directory.CreateDirectory(dbDir);
            return new LocalPersistedDirectory(dbDir, ModuleIdentifier.GeneralSystem, Guid.Empty);
        }

        /// <inheritdoc />
        public IPersistedDirectory CreatePersisted(ModuleIdentifier moduleType, Guid operationId)
        {
            // The out path is always set, even when the method returns false, so the create below
            // uses the computed path.
            if (TryGetPersistencePath(moduleType, operationId, out string persistPath))
            {
                throw new InvalidOperationException("Persisted file path " + persistPath + " already exists! Is an operation ID being re-used?");
            }
            Directory.CreateDirectory(persistPath);
            return new LocalPersistedDirectory(persistPath, moduleType, operationId);
        }

        /// <inheritdoc />
        public ITemporaryDirectory CreateTemporary()
        {
            // Each temporary directory gets a unique name under the temp root. The folder itself
            // is only made when Path is first read.
            string path = Path.Combine(RootTempDirectory, Guid.NewGuid().ToString("N"));
            return new LocalTemporaryDirectory(_logger, path);
        }

        /// <inheritdoc />
        public bool TryGetPersisted(ModuleIdentifier moduleType, Guid operationId, out IPersistedDirectory? fileManager)
        {
            fileManager = null;
            if (!TryGetPersistencePath(moduleType, operationId, out string path))
                return false;

            fileManager = new LocalPersistedDirectory(path, moduleType, operationId);
            return true;
        }

        /// <inheritdoc />
        public bool DeletePersistedData(ModuleIdentifier moduleType, Guid operationId)
        {
            if (!TryGetPersistencePath(moduleType, operationId, out string path))
                return false;

            // Deletes recursively, so all operation data for this id is lost.
            Directory.Delete(path, true);
            return true;
        }

        /// <inheritdoc />
        public IEnumerable<Guid> GetAllPersistedIds(ModuleIdentifier moduleType)
        {
            string modPath = Path.Combine(RootPersistenceDirectory, moduleType.ToString());
            if (!Directory.Exists(modPath))
                return Enumerable.Empty<Guid>();
            // Names that do not parse as a Guid are dropped, and so is an all-zero Guid. The query
            // runs lazily on each enumeration.
            return Directory.GetDirectories(modPath).Select(dir =>
            {
                string dirName = Path.GetFileName(dir);
                if (Guid.TryParse(dirName, out Guid id))
                    return id;
                return Guid.Empty;
            }).Where((id) => id != Guid.Empty);
        }

        private bool TryGetPersistencePath(ModuleIdentifier moduleType, Guid operationId, out string fullPersistedPath)
        {
            string modName = moduleType.ToString();
            // The "N" format gives 32 hex digits with no dashes; GetAllPersistedIds parses this
            // back with Guid.TryParse.
            string guidName = operationId.ToString("N");
            fullPersistedPath = Path.Combine(RootPersistenceDirectory, modName, guidName);
            return Directory.Exists(fullPersistedPath);
        }

        /// <inheritdoc />
        public virtual void Dispose()
        {
            // By default the temp root is kept; it is deleted only when the option is set. A
            // failed delete is logged, not thrown.
            if (!_options.DeleteTempOnDispose)
                return;
            try
            {
                if (Directory.Exists(RootTempDirectory))
                {
                    Directory.Delete(RootTempDirectory, true);
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning("Failed to delete temporary directory at " + RootTempDirectory + " : " + ex.Message);
            }
        }

        /// <inheritdoc />
        public void Archive(Stream archiveStream)
        {
            // 1. Put the contents of the persistence directory into the archive
            using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Create, true))
            {
                // The files sit at the archive root, the same place Unarchive extracts them to.
                archive.CreateEntriesFromDirectory(RootPersistenceDirectory);

                //Create readme in archive
                ZipArchiveEntry readmeEntry = archive.CreateEntry("project.ini");
                // project.ini is written after the data, so it replaces any file of that name
                // already at the root.
                using (Stream entryStream = readmeEntry.Open())
                {
                    using var writer = new StreamWriter(entryStream);
                    writer.WriteLine($"version={DtoUtil.DtoVersion}");
                    writer.WriteLine($"lastModified={DateTime.Now.ToUniversalTime():u}");
                }
            }
        }

        /// <inheritdoc />
        public void Unarchive(Stream archiveStream)
        {
            // The archive is opened first, so a stream that is no zip archive leaves the data as it is.
            using var archive = new ZipArchive(archiveStream, ZipArchiveMode.Read, true);

            // 1. Cleanup old persisted directory
            Directory.Delete(RootPersistenceDirectory, true);

            // 2. Extract contents of archive to persisted directory directory
            // Overwrite is on, but the folder was just deleted. project.ini is then removed,
            // because it only holds archive metadata.
            archive.ExtractToDirectory(RootPersistenceDirectory, true);
            string projectIni = Path.Combine(RootPersistenceDirectory, "project.ini");
            if (File.Exists(projectIni))
                File.Delete(projectIni);
        }
    }
}
