using Melmedex.Artemis.Contracts.Data;
using Melmedex.Artemis.Module.Contracts.Messaging;
using Melmedex.Artemis.Module.Contracts.Progress;

namespace Melmedex.Artemis.Server.Hosting.Legacy
{
    /// <summary>
    /// Publishes progress reports on the topic "progress/" followed by the DTO type's name.
    /// </summary>
    /// <typeparam name="T">The progress DTO.</typeparam>
    internal class ProgressReporter<T> : IProgressReporter<T> where T : ArtemisDto
    {
        private readonly IMessagePublisher _publisher;

        public ProgressReporter(IMessagePublisher publisher)
        {
            _publisher = publisher;
        }

        public void Report(T progress)
        {
            _publisher.Publish("progress/" + typeof(T).Name, progress);
        }
    }
}
