using System;
using WatsonWebsocket;

namespace Melvelin.Security.TcpCommiunicator
{
    public class CommandEventArgs : EventArgs
    {
        public ClientMetadata ClientMetadata { get; set; }
        public DateTime TimeReached { get; set; }
        public Message Message { get; set; }
    }
}
