namespace Melmedex.Artemis.Contracts.Data.Administrative
{
    /// <summary>
    /// Where and how a client receives the server's messages.
    /// </summary>
    public class MessagingEndpoint : ArtemisDto
    {
        /// <summary>
        /// Whether clients may also send over the endpoint.
        /// </summary>
        public bool Duplex { get; set; }

        /// <summary>
        /// The messaging protocol, e.g. "MQTT".
        /// </summary>
        public string Protocol { get; set; } = string.Empty;

        /// <summary>
        /// The address to connect to.
        /// </summary>
        public string Uri { get; set; } = string.Empty;
    }
}
