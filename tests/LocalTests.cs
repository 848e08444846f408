/*
 * Tests for three pieces of server plumbing: the local file manager's temp folder after dispose,
 * the zip layout of archived subfolders, and the file logger's level filter. Each test uses fresh
 * GUID folder names or GUID messages, so runs and leftover files cannot match each other.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Melmedex.Artemis.Server.Hosting.Logging;
using Melmedex.Artemis.Server.Hosting.Persistence;
using Melmedex.Artemis.Server.Util;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Xunit;

namespace Melmedex.Artemis.Server.Tests
{
    public class LocalTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TempRootIsDeletedOnDisposeOnlyWhenSet(bool deleteTempOnDispose)
        {
            string root = Path.Combine(Path.GetTempPath(), "server-tests", Guid.NewGuid().ToString("N"));
            var options = new LocalFileManagerOptions
            {
                DataPath = Path.Combine(root, "data"),
                TempPath = Path.Combine(root, "temp"),
                DeleteTempOnDispose = deleteTempOnDispose
            };
            new LocalFileManager(Options.Create(options), NullLogger<LocalFileManager>.Instance).Dispose();

            // The temp folder should remain only when DeleteTempOnDispose is false.
            Assert.Equal(!deleteTempOnDispose, Directory.Exists(options.TempPath));
        }

        [Fact]
        public void SubdirectoriesAreArchivedAtTheCallersLevel()
        {
            string root = Path.Combine(Path.GetTempPath(), "server-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "a"));
            File.WriteAllText(Path.Combine(root, "a", "deep.txt"), new string('x', 1000));
            var zip = new MemoryStream();
            // leaveOpen is true, so disposing the archive writes the zip's directory but leaves
            // the stream readable below.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                archive.CreateEntriesFromDirectory(root, null, CompressionLevel.NoCompression);
            Directory.Delete(root, true);

            // With NoCompression, the 1000 written bytes stay 1000, so this shows the entry sits
            // at "a/deep.txt" relative to root.
            Assert.Equal(1000, new ZipArchive(zip).GetEntry("a/deep.txt")!.CompressedLength);
        }

        [Fact]
        public void FileLoggerWritesEntriesAtItsLevel()
        {
            string logged = Guid.NewGuid().ToString("N"), skipped = Guid.NewGuid().ToString("N");
            // The factory minimum of Trace lets Debug reach the provider, so only
            // FileLoggingOptions.LogLevel can drop it; disposing the factory closes the log file.
            using (ILoggerFactory factory = LoggerFactory.Create(logging => logging.SetMinimumLevel(LogLevel.Trace)
                       .AddFileLogger(new FileLoggingOptions { LogLevel = LogLevel.Information })))
            {
                ILogger logger = factory.CreateLogger("test");
                logger.LogInformation(logged);
                logger.LogDebug(skipped);
            }

            // This reads every log in the shared folder, including files from earlier runs.
            string[] logs = Directory.GetFiles(Path.Combine(Path.GetTempPath(), "ArtemisLite", "Logs"))
                .Select(file => File.ReadAllText(file)).ToArray();
            Assert.Contains(logs, log => log.Contains(logged));
            Assert.DoesNotContain(logs, log => log.Contains(skipped));
        }
    }
}
