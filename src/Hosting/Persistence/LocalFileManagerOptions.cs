namespace Melmedex.Artemis.Server.Hosting.Persistence
{
    /// <summary>
    /// Options surrounding the local file-manager.
    /// </summary>
    public class LocalFileManagerOptions
    {
        /// <summary>
        /// The configuration section to pull from to look for these options.
        /// </summary>
        public const string DirectoryService = "DirectoryService";

        /// <summary>
        /// A path to ARTEMIS's temporary directory.
        /// </summary>
        public string? TempPath { get; set; }
        
        /// <summary>
        /// A path to ARTEMIS's working directory.
        /// </summary>
        public string? DataPath { get; set; }

        /// <summary>
        /// Whether or not to delete the TempPath when the file manager gets disposed.
        /// </summary>
        public bool DeleteTempOnDispose { get; set; }
    }
}
