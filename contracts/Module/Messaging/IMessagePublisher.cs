using Melmedex.Artemis.Contracts.Data;
using Melmedex.Artemis.Contracts.Data.Administrative;
using Microsoft.AspNetCore.Http;

namespace Melmedex.Artemis.Module.Contracts.Messaging
{
    /// <summary>
    /// Publishes DTOs to the clients.
    /// </summary>
    public interface IMessagePublisher
    {
        /// <summary>
        /// Gets the endpoint that clients subscribe at.
        /// </summary>
        /// <param name="context">The current request.</param>
        /// <returns>The endpoint.</returns>
        MessagingEndpoint GetEndpoint(HttpContext context);

        /// <summary>
        /// Publishes the data on the topic.
        /// </summary>
        /// <param name="topic">The topic.</param>
        /// <param name="data">The data.</param>
        void Publish(string topic, ArtemisDto data);
    }
}
