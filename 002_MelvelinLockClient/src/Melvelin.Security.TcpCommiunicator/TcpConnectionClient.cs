/*
 * Sends one JSON-serialized Message per TCP connection and waits for one reply. The public
 * SendAndReceive serializes the message, and the private overload opens a new connection to the
 * address stored by InitTcpConnection, appends the MSGEND marker, sends, and lets Receive collect
 * the reply text. InitTcpConnection must run first: until a host and a positive port are set, the
 * string overload returns null and makes no connection. Each reply is also raised through
 * MessageRecieved before it is returned.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Melvelin.Security.TcpCommiunicator
{
    internal class TcpConnectionClient
    {
        private string _ip;
        private int _port;

        public event EventHandler<Message> MessageRecieved;

        public void InitTcpConnection(string ip, int port)
        {
            _ip = ip;
            _port = port;
        }

        public async Task<Message> SendAndReceive(Message message)
        {
            return JsonConvert.DeserializeObject<Message>(await SendAndReceive(JsonConvert.SerializeObject(message)));
        }
        private async Task<string> SendAndReceive(string data)
        {
            if (_ip != null && _port > 0)
            {
                using (TcpClient client = new TcpClient(_ip, _port))
                {
                    string payload = data + "MSGEND";
                    // FromAsync wraps the BeginSend/EndSend pair in a Task, so the whole send
                    // completes before reading starts.
                    Task sendResult = Task.Factory.FromAsync(client.Client.BeginSend(ASCIIEncoding.ASCII.GetBytes(payload), 0, payload.Length, SocketFlags.None, null, null), client.Client.EndSend);
                    await sendResult;
                    string result = await Receive(client);
                    MessageRecieved?.Invoke(this, JsonConvert.DeserializeObject<Message>(result));
                    return result;
                }
            }
            return null;
        }

        private async Task<string> Receive(TcpClient client)
        {
            using (NetworkStream networkStream = client.GetStream())
            {
                using (StreamReader streamReader = new StreamReader(networkStream))
                {
                    string result = string.Empty;
                    // Lines are joined without their line breaks. The loop stops at the end of the
                    // stream or at a line that is exactly the marker, and any marker text left
                    // inside the result is then removed.
                    while (!streamReader.EndOfStream)
                    {
                        string temp = await streamReader.ReadLineAsync();
                        result += temp;
                        if (temp == "MSGEND")
                        {
                            break;
                        }
                    }
                    return result.Replace("MSGEND", "");
                }
            }
        }
    }
}
