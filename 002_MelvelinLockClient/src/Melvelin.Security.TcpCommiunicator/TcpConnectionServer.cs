/*
 * Listens on the configured address and answers each incoming Message with a Response whose
 * content is the original message serialized again. InitTcpConnection must be called before
 * StartServer, which builds the listener and starts the accept loop on a new thread. StopServer
 * needs that listener to exist. Connections are handled one at a time: each is read once, answered
 * and closed before the next accept.
 */
using Newtonsoft.Json;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Melvelin.Security.TcpCommiunicator
{
    internal partial class TcpConnectionServer
    {
        private TcpListener _listener;
        private string _ip;
        private int _port;

        public event MessageRecievedCallback MessageRecieved;

        public void InitTcpConnection(string ip, int port)
        {
            _ip = ip;
            _port = port;
        }

        public void StartServer()
        {
            _listener = new TcpListener(System.Net.IPAddress.Parse(_ip), _port);
            // Running the async loop from its own thread lets StartServer return at once. After
            // the first await, the loop continues on whichever thread completes that await.
            System.Threading.Thread thread = new System.Threading.Thread(async () => await ServerListenerAsync());
            thread.Start();
        }

        public void StopServer()
        {
            _listener.Stop();
        }

        private async Task ServerListenerAsync()
        {
            _listener.Start();
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception exception) when (exception is SocketException || exception is InvalidOperationException)
                {
                    return; // StopServer stopped the listener, while or before it accepted
                }
                using (NetworkStream networkStream = client.GetStream())
                {
                    byte[] buffer = new byte[0x4000];
                    // Only one read is made, so a request is whatever arrived in that read, at
                    // most 16384 bytes.
                    int recieved = await networkStream.ReadAsync(buffer, 0, buffer.Length);
                    string recieveddata = System.Text.ASCIIEncoding.ASCII.GetString(buffer, 0, recieved);
                    string incomingData = "";
                    // If the marker is absent, incomingData stays empty and the empty string is
                    // passed to the deserializer.
                    if (recieveddata.Contains("MSGEND"))
                    { incomingData = recieveddata.Replace("MSGEND", ""); }

                    Message serverIncome = JsonConvert.DeserializeObject<Message>(incomingData);
                    MessageRecieved?.Invoke(serverIncome);
                    // The reply carries the received message as JSON and passes its sender and
                    // receiver IDs in the same argument order.
                    Message response = new Message(MessageType.Response, JsonConvert.SerializeObject(serverIncome), serverIncome.SenderID, serverIncome.ReciverID);
                    string resultData = JsonConvert.SerializeObject(response) + "MSGEND";
                    await networkStream.WriteAsync(System.Text.ASCIIEncoding.ASCII.GetBytes(resultData), 0, resultData.Length);
                    client.Close();
                }
            }
        }
    }
}
