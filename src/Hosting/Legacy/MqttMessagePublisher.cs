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
    /// registering itself as the broker's event handler.
    /// </summary>
    internal class MqttMessagePublisher : IMessagePublisher, IMqttServerClientConnectedHandler, IMqttServerClientDisconnectedHandler, IMqttServerClientSubscribedTopicHandler, IMqttServerClientUnsubscribedTopicHandler
    {
        private readonly IMqttServer _server;
        private readonly ILogger _logger;

        public MessagingEndpoint GetEndpoint(HttpContext context) =>
            new MessagingEndpoint
            {
                Duplex = false,
                Protocol = "MQTT",
                Uri = GetMqttAddress(context)
            };

        private readonly JsonSerializerSettings _options = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            Converters = { ArtemisJsonInheritanceConverter.Instance }
        };

        public MqttMessagePublisher(IMqttServer server, ILogger<MqttMessagePublisher> logger)
        {
            _server = server;
            // Each handler slot holds one object, so assigning here replaces any handler set
            // earlier on the same server.
            _server.ClientConnectedHandler = this;
            _server.ClientDisconnectedHandler = this;
            _server.ClientSubscribedTopicHandler = this;
            _server.ClientUnsubscribedTopicHandler = this;
            _logger = logger;
        }

        public void Publish(string topic, ArtemisDto data)
        {
            var payload = JsonConvert.SerializeObject(data, _options);
            var message = new MqttApplicationMessageBuilder()
                .WithTopic(topic)
                .WithPayload(payload)
                .WithRetainFlag(true)
                .Build();
            // Blocks until the broker has accepted the message, so Publish returns only after
            // delivery is queued, and any failure surfaces here as an AggregateException.
            _server.PublishAsync(message).Wait();
        }

        private string GetMqttAddress(HttpContext context)
        {
            // Without a request there is no host to build a WebSocket address from, so a fixed
            // local address is returned.
            if (context is null || context.Request is null)
            {
                return "local://mqtt";
            }

            var address = $"ws://{context.Request.Host}{context.Request.PathBase}/mqtt";
            _logger.LogInformation($"MQTT hosted at {address}");
            return address;
        }

        public Task HandleClientConnectedAsync(MqttServerClientConnectedEventArgs eventArgs)
        {
            _logger.LogInformation("Client " + eventArgs.ClientId + " connected");
            return Task.CompletedTask;
        }

        public Task HandleClientDisconnectedAsync(MqttServerClientDisconnectedEventArgs eventArgs)
        {
            _logger.LogInformation("Client " + eventArgs.ClientId + " disconnected");
            return Task.CompletedTask;
        }

        public Task HandleClientSubscribedTopicAsync(MqttServerClientSubscribedTopicEventArgs eventArgs)
        {
            _logger.LogInformation($"Client {eventArgs.ClientId} subscribed to {eventArgs.TopicFilter}");
            return Task.CompletedTask;
        }

        public Task HandleClientUnsubscribedTopicAsync(MqttServerClientUnsubscribedTopicEventArgs eventArgs)
        {
            _logger.LogInformation("Client " + eventArgs.ClientId + " unsubscribed from " + eventArgs.TopicFilter);
            return Task.CompletedTask;
        }
    }
}
