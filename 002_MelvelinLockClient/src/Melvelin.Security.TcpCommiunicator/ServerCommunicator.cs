/*
 * Wraps a WatsonWsClient to talk to one server. Connect builds the client, wires its three events
 * to private handlers and starts it; after that, Handshake and Send serialize Message objects to
 * JSON text. Incoming frames are decoded as UTF-8 JSON, with enum names read as strings, and
 * raised again as MessageReceived with a CommandEventArgs. Send and Handshake return false until
 * Connect has run.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvelin.Security.Shared;
using System;
using System.Text;
using System.Threading.Tasks;
using WatsonWebsocket;

namespace Melvelin.Security.TcpCommiunicator
{
    internal class ServerCommunicator
    {
        private WatsonWsClient _client;
        private string _ip;
        private int _port;
        public event EventHandler ServerConnected;
        public event EventHandler ServerDisconnected;
        public event EventHandler<CommandEventArgs> MessageReceived;
        /// <summary>
        /// Id of the last Message passed to Send, recorded before sending, so it is set even when
        /// the send returns false.
        /// </summary>
        public Guid LastCommandId { get; private set; }
        public ServerCommunicator(string ip, int port) { _ip = ip; _port = port; }

        #region methods
        protected virtual void OnServerConnected() { ServerConnected?.Invoke(this, EventArgs.Empty); }
        protected virtual void OnServerDisconnected() { ServerDisconnected?.Invoke(this, EventArgs.Empty); }
        protected virtual void OnMessageReceived(CommandEventArgs e) { MessageReceived?.Invoke(this, e); }
        public bool Connect()
        {
            // Each call replaces _client with a new instance and new handler wiring; the previous
            // instance is not stopped here, so call Disconnect before reconnecting.
            _client = new WatsonWsClient(_ip, _port);
            _client.ServerConnected += WatsonWsClient_ServerConnected;
            _client.ServerDisconnected += WatsonWsClient_ServerDisconnected;
            _client.MessageReceived += WatsonWsClient_MessageReceived;
            return _client.Start();
        }

        public bool Disconnect()
        {
            // This does nothing before Connect, and the method returns true whatever the stop
            // outcome.
            _client?.Stop();
            return true;
        }

        public async Task<bool> Handshake(string username)
        {
            if(_client is null)
            {
                return false;
            }

            // Only Id, Data (the username) and type are set; sender and receiver ids stay
            // Guid.Empty.
            Message message = new Message
            {
                Id = Guid.NewGuid(),
                Data = username,
                MessageType = MessageType.Handshake
            };

            return await Send(message);
        }

        public async Task<bool> Send(Message message)
        {
            if (_client is null)
            {
                return false;
            }

            LastCommandId = message.Id;
            return await _client.SendAsync(JsonConvert.SerializeObject(message));
        }
        #endregion

        #region delegate-handler
        private void WatsonWsClient_ServerConnected(object sender, EventArgs e)
        {
            OnServerConnected();
        }
        private void WatsonWsClient_ServerDisconnected(object sender, EventArgs e)
        {
            OnServerDisconnected();
        }
        private void WatsonWsClient_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Message message = null;
            try
            {
                // MessageType and Status are read from their string names; a parse failure is
                // logged and leaves message null.
                message = JsonConvert.DeserializeObject<Message>(Encoding.UTF8.GetString(e.Data),
                      new Newtonsoft.Json.JsonSerializerSettings() { Converters = { new StringEnumConverter() } });
            }
            catch(Exception ex)
            {
                Logging.LogError(nameof(ServerCommunicator) + ":" + ex.Message);
            }

            // Unparseable frames, and a payload of the JSON literal null, are dropped without
            // raising MessageReceived.
            if (message is null)
            {
                return;
            }

            CommandEventArgs commandEventArgs = new CommandEventArgs
            {
                Message = message,
                ClientMetadata = new ClientMetadata(e.Client),
                TimeReached = DateTime.UtcNow
            };

            OnMessageReceived(commandEventArgs);
        }

        #endregion
    }
}
