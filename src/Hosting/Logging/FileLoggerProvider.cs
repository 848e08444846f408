using System;
using System.IO;
using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Server.Hosting.Logging
{
    /// <summary>
    /// Writes the log entries of one run into one file, in a Logs folder beside the file manager's
    /// default Temp and Unsaved folders.
    /// </summary>
    public class FileLoggerProvider : ILoggerProvider
    {
        private readonly FileLoggingOptions _options;
        private readonly StreamWriter _writer;

        /// <summary>
        /// Constructs a provider and opens this run's log file.
        /// </summary>
        /// <param name="options">The file logger's options.</param>
        public FileLoggerProvider(FileLoggingOptions options)
        {
            _options = options;
            // Named with the same timestamp format as the file manager's default folders.
            string timestamp = DateTime.Now.ToString("yyyy-M-d HH_mm_ss_fffffff");
            string logDir = Path.Combine(Path.GetTempPath(), "ArtemisLite", "Logs");
            Directory.CreateDirectory(logDir);
            var stream = new FileStream(Path.Combine(logDir, timestamp + ".log"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            _writer = new StreamWriter(stream) { AutoFlush = true };
        }

        /// <inheritdoc />
        public ILogger CreateLogger(string categoryName)
        {
            return new FileLogger(this, categoryName);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            lock (_writer)
            {
                _writer.Dispose();
            }
        }

        private void Write(string line)
        {
            lock (_writer)
            {
                _writer.WriteLine(line);
            }
        }

        private class FileLogger : ILogger
        {
            private readonly FileLoggerProvider _provider;
            private readonly string _category;

            public FileLogger(FileLoggerProvider provider, string category)
            {
                _provider = provider;
                _category = category;
            }

            public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

            public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None && logLevel >= _provider._options.LogLevel;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
            {
                if (!IsEnabled(logLevel))
                    return;
                string line = $"{DateTime.Now:O} [{logLevel}] {_category}: {formatter(state, exception)}";
                _provider.Write(exception == null ? line : line + Environment.NewLine + exception);
            }
        }
    }
}
