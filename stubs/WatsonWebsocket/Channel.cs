// Part of the stand-in for the WatsonWebsocket package, which is not served here: one WebSocket
// connection of .NET's own, whose text messages are sent one at a time and received whole.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WatsonWebsocket;

internal class Channel
{
	private readonly SemaphoreSlim _sending = new SemaphoreSlim(1, 1);

	public Channel(WebSocket socket)
	{
		this.Socket = socket;
	}

	public WebSocket Socket { get; }

	public async Task<bool> SendAsync(string data)
	{
		await this._sending.WaitAsync();
		try
		{
			await this.Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(data)), WebSocketMessageType.Text, true, CancellationToken.None);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
		finally
		{
			this._sending.Release();
		}
	}

	/// <summary>
	/// Hands each whole message to received until the connection closes or is lost.
	/// </summary>
	public async Task ReceiveAsync(Action<byte[]> received)
	{
		byte[] buffer = new byte[8192];
		using MemoryStream message = new MemoryStream();
		try
		{
			while (true)
			{
				WebSocketReceiveResult result = await this.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (result.MessageType == WebSocketMessageType.Close)
				{
					if (this.Socket.State == WebSocketState.CloseReceived)
						await this.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
					return;
				}
				message.Write(buffer, 0, result.Count);
				if (result.EndOfMessage)
				{
					received(message.ToArray());
					message.SetLength(0);
				}
			}
		}
		catch (Exception)
		{
			// the connection was lost or aborted
		}
	}
}
