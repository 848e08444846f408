/*
 * Publishes DTOs to an MQTT server as retained JSON messages and tells HTTP clients where to
 * connect, taking the address from the current request. The constructor attaches logging handlers
 * to the server's connect, disconnect, subscribe and unsubscribe events, so each client change is
 * logged. Publish serializes with the shared settings and blocks until the server has taken the
 * injected message.
 */
using System.Threading.Tasks;
using Melmedex.Artemis.Contracts.Data;
using Melmedex.Artemis.Contracts.Data.Administrative;
using Melmedex.Artemis.Data.Contracts.Util.Json;
using Melmedex.Artemis.Module.Contracts.Messaging;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using MQTTnet;
using MQTTnet.Server;
using Newtonsoft.Json;

namespace Melmedex.Artemis.Server.Hosting.Legacy
{
    /// <summary>
    /// Publishes updates through the MQTT broker and logs client connections and subscriptions by
    /// subscribing to the broker's events.
    /// </summary>
    internal class MqttMessagePublisher : IMessagePublisher
    {
        private readonly MqttServer _server;
        private readonly ILogger _logger;

        /// <summary>
        /// The endpoint is marked one-way, and each call with a request logs the address it builds.
        /// </summary>
        public MessagingEndpoint GetEndpoint(HttpContext context) =>
            new MessagingEndpoint
            {
                Duplex = false,
                Protocol = "MQTT",
                Uri = GetMqttAddress(context)
            };

        /// <summary>
        /// With no type-name handling, Newtonsoft writes no $type properties, and the added
        /// converter is used for the values it handles.
        /// </summary>
        private readonly JsonSerializerSettings _options = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            Converters = { ArtemisJsonInheritanceConverter.Instance }
        };

        public MqttMessagePublisher(MqttServer server, ILogger<MqttMessagePublisher> logger)
        {
            _server = server;
            // Each event takes any number of handlers, so these are added beside any subscribed
            // earlier on the same server.
            _server.ClientConnectedAsync += HandleClientConnectedAsync;
            _server.ClientDisconnectedAsync += HandleClientDisconnectedAsync;
            _server.ClientSubscribedTopicAsync += HandleClientSubscribedTopicAsync;
            _server.ClientUnsubscribedTopicAsync += HandleClientUnsubscribedTopicAsync;
            _logger = logger;
        }

        public void Publish(string topic, ArtemisDto data)
        {
            var payload = JsonConvert.SerializeObject(data, _options);
            // The retain flag makes the broker keep the last message per topic and hand it to
            // clients that subscribe later, so late subscribers still get the latest state.
            var message = new MqttApplicationMessageBuilder()
                .WithTopic(topic)
                .WithPayload(payload)
                .WithRetainFlag(true)
                .Build();
            // Wait blocks the caller until the injection finishes, and a failure comes back
            // wrapped in an AggregateException.
            _server.InjectApplicationMessage(new InjectedMqttApplicationMessage(message)).Wait();
        }

        private string GetMqttAddress(HttpContext context)
        {
            // Outside an HTTP request a fixed local address is returned and nothing is logged.
            if (context is null || context.Request is null)
            {
                return "local://mqtt";
            }

            var address = $"ws://{context.Request.Host}{context.Request.PathBase}/mqtt";
            _logger.LogInformation($"MQTT hosted at {address}");
            return address;
        }

        /// <summary>
        /// The handlers only log, so they return an already completed task.
        /// </summary>
        public Task HandleClientConnectedAsync(ClientConnectedEventArgs eventArgs)
        {
            _logger.LogInformation("Client " + eventArgs.ClientId + " connected");
            return Task.CompletedTask;
        }

        public Task HandleClientDisconnectedAsync(ClientDisconnectedEventArgs eventArgs)
        {
            _logger.LogInformation("Client " + eventArgs.ClientId + " disconnected");
            return Task.CompletedTask;
        }

        public Task HandleClientSubscribedTopicAsync(ClientSubscribedTopicEventArgs eventArgs)
        {
            _logger.LogInformation($"Client {eventArgs.ClientId} subscribed to {eventArgs.TopicFilter}");
            return Task.CompletedTask;
        }

        public Task HandleClientUnsubscribedTopicAsync(ClientUnsubscribedTopicEventArgs eventArgs)
        {
            _logger.LogInformation("Client " + eventArgs.ClientId + " unsubscribed from " + eventArgs.TopicFilter);
            return Task.CompletedTask;
        }
    }
}
