// Stand-in for the WatsonWebsocket package's client, which is not served here:
// it hands on to .NET's own ClientWebSocket.
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace WatsonWebsocket;

public class WatsonWsClient
{
	private readonly Uri _uri;
	private readonly ClientMetadata _server = new ClientMetadata(Guid.NewGuid());
	private Channel _channel;
	private Task _receiving;

	public event EventHandler ServerConnected;
	public event EventHandler ServerDisconnected;
	public event EventHandler<MessageReceivedEventArgs> MessageReceived;

	public WatsonWsClient(string ip, int port)
	{
		this._uri = new Uri("ws://" + ip + ":" + port + "/");
	}

	/// <summary>
	/// Connects to the server and says whether it did.
	/// </summary>
	public bool Start()
	{
		ClientWebSocket socket = new ClientWebSocket();
		try
		{
			socket.ConnectAsync(this._uri, CancellationToken.None).GetAwaiter().GetResult();
		}
		catch (WebSocketException)
		{
			return false;
		}

		this._channel = new Channel(socket);
		this.ServerConnected?.Invoke(this, EventArgs.Empty);
		this._receiving = Task.Run(async () =>
		{
			await this._channel.ReceiveAsync(data => this.MessageReceived?.Invoke(this, new MessageReceivedEventArgs(this._server, data)));
			this.ServerDisconnected?.Invoke(this, EventArgs.Empty);
		});
		return true;
	}

	/// <summary>
	/// Closes the connection and returns once ServerDisconnected is raised.
	/// </summary>
	public void Stop()
	{
		if (this._channel == null)
			return;
		try
		{
			this._channel.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait();
		}
		catch (Exception)
		{
			// the connection is lost already
		}
		this._receiving.Wait();
	}

	public Task<bool> SendAsync(string data)
	{
		return this._channel == null ? Task.FromResult(false) : this._channel.SendAsync(data);
	}
}
