using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Melvelin.Security.TcpCommiunicator;
using Newtonsoft.Json;
using Xunit;

namespace Melvelin.Security.Tests;

public class TcpConnectionTests
{
	/// <summary>
	/// StartServer listens on a thread of its own: a connection refused before it does is tried again.
	/// </summary>
	private static async Task<Message> SendWhenListening(TcpConnectionClient client, Message message)
	{
		for (int attempt = 1; ; attempt++)
		{
			try
			{
				return await client.SendAndReceive(message);
			}
			catch (SocketException) when (attempt < 50)
			{
				await Task.Delay(20);
			}
		}
	}

	[Fact]
	public async Task ServerRaisesTheMessageAndAnswersWithIt()
	{
		int port = Ports.Free();
		TcpConnectionServer server = new TcpConnectionServer();
		server.InitTcpConnection("127.0.0.1", port);
		Message received = null;
		server.MessageRecieved += message => received = message;
		server.StartServer();
		TcpConnectionClient client = new TcpConnectionClient();
		client.InitTcpConnection("127.0.0.1", port);
		Message request = new Message { Id = Guid.NewGuid(), Subject = "GetVersion", Data = "1.4", SenderID = Guid.NewGuid() };

		Message response = await SendWhenListening(client, request);
		server.StopServer();

		Assert.Equal(request.Id, received.Id);
		Assert.Equal(MessageType.Response, response.MessageType);
		Assert.Equal(request.SenderID, response.SenderID);
		Message echoed = JsonConvert.DeserializeObject<Message>((string)response.Data);
		Assert.Equal(request.Id, echoed.Id);
		Assert.Equal("1.4", echoed.Data);
	}

	[Fact]
	public async Task StopServerLeavesTheProcessAndTheServerStartsAgain()
	{
		int port = Ports.Free();
		TcpConnectionServer server = new TcpConnectionServer();
		server.InitTcpConnection("127.0.0.1", port);
		TcpConnectionClient client = new TcpConnectionClient();
		client.InitTcpConnection("127.0.0.1", port);
		Message request = new Message { Id = Guid.NewGuid(), Subject = "GetVersion" };

		server.StartServer();
		await SendWhenListening(client, request);
		server.StopServer();
		await Task.Delay(200);
		server.StartServer();
		Message response = await SendWhenListening(client, request);
		server.StopServer();

		Assert.Equal(MessageType.Response, response.MessageType);
	}
}
