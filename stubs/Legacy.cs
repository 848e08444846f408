// Stand-in for the legacy core and its communication contract, which are not here: the core only
// logs that it started.
using Melmedex.Artemis.Legacy.Communication;
using Melmedex.Artemis.Module.Contracts.Messaging;
using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Legacy.Communication
{
    /// <summary>
    /// Resolves controllers for the legacy core.
    /// </summary>
    public interface IControllerResolver
    {
        /// <summary>
        /// Resolves a controller of the given type.
        /// </summary>
        T Resolve<T>();
    }
}

namespace Melmedex.Artemis.Legacy.Core
{
    /// <summary>
    /// The legacy core.
    /// </summary>
    public interface ILegacyCore
    {
        /// <summary>
        /// Starts the core once the host has started.
        /// </summary>
        void Start();
    }

    /// <summary>
    /// Stand-in for the legacy core.
    /// </summary>
    public class LegacyCore : ILegacyCore
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Takes the publisher and resolver that the core uses, so both exist from start-up.
        /// </summary>
        public LegacyCore(IMessagePublisher publisher, IControllerResolver resolver, ILogger<LegacyCore> logger)
        {
            _logger = logger;
        }

        /// <inheritdoc />
        public void Start()
        {
            _logger.LogInformation("Legacy core started");
        }
    }
}
