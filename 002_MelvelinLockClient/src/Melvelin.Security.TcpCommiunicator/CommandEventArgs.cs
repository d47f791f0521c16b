/*
 * Carries a received Message with its sender metadata and the UTC time it arrived.
 */
using System;
using Newtonsoft.Json;
using WatsonWebsocket;

namespace Melvelin.Security.TcpCommiunicator
{
    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs() { }

        public CommandEventArgs(Guid clientId, string message)
        {
            ClientMetadata = new ClientMetadata(clientId);
            TimeReached = DateTime.UtcNow;
            // Null or empty text leaves Message null instead of being parsed as JSON.
            Message = string.IsNullOrEmpty(message) ? null : JsonConvert.DeserializeObject<Message>(message);
        }

        public ClientMetadata ClientMetadata { get; set; }
        public DateTime TimeReached { get; set; }
        public Message Message { get; set; }
    }
}
