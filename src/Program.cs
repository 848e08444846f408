using Melmedex.Artemis.Server.Hosting.Logging;
using Unity.Microsoft.DependencyInjection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Server
{
    /// <summary>
    /// The ARTEMIS main program.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// The program entry point.
        /// </summary>
        /// <param name="args"></param>
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        /// <summary>
        /// Creates a host builder.
        /// </summary>
        /// <param name="args">Command line arguments to the program.</param>
        /// <returns>The configured host builder.</returns>
        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            // Unity replaces the default service provider, so ConfigureContainer below receives
            // the Unity container and every later resolution goes through it.
            return Host.CreateDefaultBuilder(args)
                .UseUnityServiceProvider()
                .ConfigureLogging(logging =>
                {
                    FileLoggingOptions fileLoggingOptions = new FileLoggingOptions
                    {
                        LogLevel = LogLevel.Information
                    };
                    // Clearing first drops the default providers, so only the four added here
                    // write log output; the file logger records Information and above.
                    logging.ClearProviders()
                        .AddConsole()
                        .AddDebug()
                        .AddFileLogger(fileLoggingOptions)
                        .AddEventSourceLogger();
                })
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();
                });
        }
    }
}
