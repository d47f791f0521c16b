/*
 * Wraps a WatsonWebsocket server so the program can start and stop it, track connected clients,
 * and send JSON-serialized messages to one client chosen by Guid or by metadata text. The server's
 * callbacks keep a private client list in step with connections. They re-raise connect, disconnect
 * and received-text events as CommandEventArgs that carry the client Guid. StartServer has to run
 * before any Send, because sending goes through the server instance it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using WatsonWebsocket;
using Newtonsoft.Json;

namespace Melvelin.Security.TcpCommiunicator
{
    internal class ClientCommunicator
    {
        private WatsonWsServer _server;
        /// <summary>
        /// Entries are added on connect and removed on disconnect, and both public Send overloads
        /// look clients up here.
        /// </summary>
        private readonly List<ClientMetadata> _connectedClients;

        private string _ip { get; set; }
        private int _port { get; set; }

        public event EventHandler<CommandEventArgs> ClientConnected;
        public event EventHandler<CommandEventArgs> ClientDisconnected;
        public event EventHandler<CommandEventArgs> MessageReceived;

        public ClientCommunicator(string ip, int port)
        {
            _ip = ip;
            _port = port;
            _connectedClients = new List<ClientMetadata>();
        }
        protected virtual void OnCilentConnected(CommandEventArgs e)
        {
            EventHandler<CommandEventArgs> handler = ClientConnected;
            handler?.Invoke(this, e);
        }

        protected virtual void OnClientDisconnected(CommandEventArgs e)
        {
            EventHandler<CommandEventArgs> handler = ClientDisconnected;
            handler?.Invoke(this, e);
        }

        protected virtual void OnMessageReceived(CommandEventArgs e)
        {
            EventHandler<CommandEventArgs> handler = MessageReceived;
            handler?.Invoke(this, e);
        }

        public bool StartServer()
        {
            _server = new WatsonWsServer(_ip, _port);
            _server.ClientConnected += WatsonWsServer_ClientConnected;
            _server.ClientDisconnected += WatsonWsServer_ClientDisconnected;
            _server.MessageReceived += WatsonWsServer_MessageReceived;
            _server.Start();
            return true;
        }

        public bool StopServer()
        {
            _server?.Stop();
            return true;
        }

        public bool IsServerRunning()
        {
            return _server != null && _server.IsListening;
        }

        public async Task Send(Message message, string username)
        {
            // The match compares the metadata's ToString with the username, so clients with null
            // metadata never match. When two clients match, only the first is sent to, and when
            // none match nothing is sent.
            var client = _connectedClients.FirstOrDefault(c => c.Metadata?.ToString() == username);

            if (client != null)
            {
                await Send(message, client);
            }
        }

        public async Task Send(Message message, Guid id)
        {
            var client = _connectedClients.FirstOrDefault(c => c.Guid == id);

            if (client != null)
            {
                await Send(message, client);
            }
        }

        /// <summary>
        /// private Functions
        /// </summary>
        private async Task Send(Message message, ClientMetadata client)
        {
            if (client == null || message == null)
            {
                return;
            }

            // Indented formatting means the payload sent to the client contains line breaks and
            // indentation.
            string send_message = JsonConvert.SerializeObject(message, Formatting.Indented);

            // Every send waits 100 ms before the message is logged and written to the socket.
            await Task.Delay(100);

            Console.WriteLine($"SEND >> Messsage : {send_message}");
            await _server.SendAsync(client.Guid, send_message);
        }

        private void WatsonWsServer_ClientConnected(object sender, ConnectionEventArgs e)
        {
            _connectedClients.Add(e.Client);
            // Connect events carry an empty string as their text, since no message is involved.
            OnCilentConnected(new CommandEventArgs(e.Client.Guid, string.Empty));
        }

        private void WatsonWsServer_ClientDisconnected(object sender, DisconnectionEventArgs e)
        {
            _connectedClients.Remove(e.Client);
            OnClientDisconnected(new CommandEventArgs(e.Client.Guid, string.Empty));
        }

        private void WatsonWsServer_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // The raw frame bytes are decoded as UTF-8 before being raised, so subscribers only
            // ever see text.
            OnMessageReceived(new CommandEventArgs(e.Client.Guid, Encoding.UTF8.GetString(e.Data)));
        }
    }
}
