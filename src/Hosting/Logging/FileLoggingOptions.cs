using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Server.Hosting.Logging
{
    /// <summary>
    /// Options of the file logger.
    /// </summary>
    public class FileLoggingOptions
    {
        /// <summary>
        /// The lowest level that is written to the file.
        /// </summary>
        public LogLevel LogLevel { get; set; } = LogLevel.Information;
    }
}
