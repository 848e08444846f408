using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Server.Hosting.Logging
{
    /// <summary>
    /// Adds the file logger to logging.
    /// </summary>
    public static class FileLoggerExtensions
    {
        /// <summary>
        /// Adds a logger that writes the entries of this run into one file.
        /// </summary>
        /// <param name="builder">The logging builder.</param>
        /// <param name="options">The file logger's options.</param>
        /// <returns>The logging builder.</returns>
        public static ILoggingBuilder AddFileLogger(this ILoggingBuilder builder, FileLoggingOptions options)
        {
            builder.AddProvider(new FileLoggerProvider(options));
            return builder;
        }
    }
}
