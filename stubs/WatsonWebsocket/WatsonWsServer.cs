// Stand-in for the WatsonWebsocket package's server, which is not served here:
// it hands on to .NET's own HttpListener and the WebSockets it accepts.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace WatsonWebsocket;

public class WatsonWsServer
{
	private readonly HttpListener _listener = new HttpListener();
	private readonly ConcurrentDictionary<Guid, Channel> _clients = new ConcurrentDictionary<Guid, Channel>();

	public event EventHandler<ConnectionEventArgs> ClientConnected;
	public event EventHandler<DisconnectionEventArgs> ClientDisconnected;
	public event EventHandler<MessageReceivedEventArgs> MessageReceived;

	public WatsonWsServer(string ip, int port)
	{
		this._listener.Prefixes.Add("http://" + ip + ":" + port + "/");
	}

	public bool IsListening => this._listener.IsListening;

	public void Start()
	{
		this._listener.Start();
		Task.Run(this.AcceptAsync);
	}

	/// <summary>
	/// Stops listening and drops every connected client.
	/// </summary>
	public void Stop()
	{
		this._listener.Stop();
		foreach (Channel channel in this._clients.Values)
			channel.Socket.Abort();
	}

	public async Task<bool> SendAsync(Guid guid, string data)
	{
		return this._clients.TryGetValue(guid, out Channel channel) && await channel.SendAsync(data);
	}

	private async Task AcceptAsync()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = await this._listener.GetContextAsync();
			}
			catch (Exception)
			{
				return; // stopped
			}
			_ = this.ServeAsync(context);
		}
	}

	private async Task ServeAsync(HttpListenerContext context)
	{
		if (!context.Request.IsWebSocketRequest)
		{
			context.Response.StatusCode = 400;
			context.Response.Close();
			return;
		}

		WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
		ClientMetadata client = new ClientMetadata(Guid.NewGuid());
		Channel channel = new Channel(socket);
		this._clients[client.Guid] = channel;
		this.ClientConnected?.Invoke(this, new ConnectionEventArgs(client));
		await channel.ReceiveAsync(data => this.MessageReceived?.Invoke(this, new MessageReceivedEventArgs(client, data)));
		this._clients.TryRemove(client.Guid, out _);
		this.ClientDisconnected?.Invoke(this, new DisconnectionEventArgs(client));
	}
}
