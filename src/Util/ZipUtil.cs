using System.IO;
using System.IO.Compression;

namespace Melmedex.Artemis.Server.Util
{
    /// <summary>
    /// Contains extensions for <see cref="ZipArchive"/>.
    /// </summary>
    public static class ZipUtil
    {
        /// <summary>
        /// Adds all of the files and directories in the directory to the archive.
        /// </summary>
        /// <param name="archive">Archive to put the files in to</param>
        /// <param name="path">The directory to add to the archive</param>
        /// <param name="baseEntry">Entry to put the directory into</param>
        /// <param name="compressionLevel">Compression level to use</param>
        public static void CreateEntriesFromDirectory(this ZipArchive archive, string path, string? baseEntry = null, CompressionLevel compressionLevel = CompressionLevel.Optimal)
        {
            // With a null base entry the files go to the archive root. Nested levels append
            // "name/", e.g. "a/b/file.txt".
            if (baseEntry == null)
            {
                baseEntry = string.Empty;
            }
            foreach (string filePath in Directory.GetFiles(path))
            {
                archive.CreateEntryFromFile(filePath, baseEntry + Path.GetFileName(filePath), compressionLevel);
            }

            foreach (string dirPath in Directory.GetDirectories(path))
            {
                // Subdirectories use the level the caller passed in.
                CreateEntriesFromDirectory(archive, dirPath, baseEntry + new DirectoryInfo(dirPath).Name + '/', compressionLevel);
            }
        }
    }
}
