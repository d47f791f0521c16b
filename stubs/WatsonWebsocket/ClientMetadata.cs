// Part of the stand-in for the WatsonWebsocket package, which is not served here:
// a connected client, and the arguments of the client's and the server's events.
using System;

namespace WatsonWebsocket;

public class ClientMetadata
{
	public ClientMetadata(Guid guid)
	{
		this.Guid = guid;
	}

	public ClientMetadata(ClientMetadata client) : this(client.Guid)
	{
		this.Metadata = client.Metadata;
	}

	public Guid Guid { get; }

	public object Metadata { get; set; }
}

public class ConnectionEventArgs : EventArgs
{
	public ConnectionEventArgs(ClientMetadata client)
	{
		this.Client = client;
	}

	public ClientMetadata Client { get; }
}

public class DisconnectionEventArgs : EventArgs
{
	public DisconnectionEventArgs(ClientMetadata client)
	{
		this.Client = client;
	}

	public ClientMetadata Client { get; }
}

public class MessageReceivedEventArgs : EventArgs
{
	public MessageReceivedEventArgs(ClientMetadata client, byte[] data)
	{
		this.Client = client;
		this.Data = data;
	}

	public ClientMetadata Client { get; }

	public byte[] Data { get; }
}
