/*
 * Exercises TcpConnectionServer and TcpConnectionClient over loopback. The constructor points both
 * at one free port, and xUnit builds a new instance, so a new pair, for each test. Each test
 * starts the server itself and sends through SendWhenListening, which absorbs the refused
 * connections seen while the server's listening thread is still starting.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Melvelin.Security.TcpCommiunicator;
using Newtonsoft.Json;
using Xunit;

namespace Melvelin.Security.Tests;

public class TcpConnectionTests
{
	private readonly TcpConnectionServer _server = new TcpConnectionServer();
	private readonly TcpConnectionClient _client = new TcpConnectionClient();

	public TcpConnectionTests()
	{
		int port = Ports.Free();
		this._server.InitTcpConnection("127.0.0.1", port);
		this._client.InitTcpConnection("127.0.0.1", port);
	}

	/// <summary>
	/// StartServer listens on a thread of its own: a connection refused before it does is tried again.
	/// </summary>
	private async Task<Message> SendWhenListening(Message message)
	{
		// Up to 50 attempts 20 ms apart, about a second in all; on the 50th the filter is false,
		// so the SocketException reaches the test.
		for (int attempt = 1; ; attempt++)
		{
			try
			{
				return await this._client.SendAndReceive(message);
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
		Message received = null;
		// Captures the message the server raises; it is checked only after the response has
		// arrived.
		this._server.MessageRecieved += message => received = message;
		this._server.StartServer();
		Message request = new Message { Id = Guid.NewGuid(), Subject = "GetVersion", Data = "1.4", SenderID = Guid.NewGuid() };

		Message response = await this.SendWhenListening(request);
		this._server.StopServer();

		Assert.Equal(request.Id, received.Id);
		Assert.Equal(MessageType.Response, response.MessageType);
		// SenderID is expected to be copied from the request into the response.
		Assert.Equal(request.SenderID, response.SenderID);
		// The response carries the whole request serialised as JSON in its Data, so it is read
		// back as a Message to compare Id and Data.
		Message echoed = JsonConvert.DeserializeObject<Message>((string)response.Data);
		Assert.Equal(request.Id, echoed.Id);
		Assert.Equal("1.4", echoed.Data);
	}

	[Fact]
	public async Task StopServerLeavesTheProcessAndTheServerStartsAgain()
	{
		Message request = new Message { Id = Guid.NewGuid(), Subject = "GetVersion" };

		this._server.StartServer();
		await this.SendWhenListening(request);
		this._server.StopServer();
		// Gives the stopped server time to finish stopping before it is started again on the same
		// port.
		await Task.Delay(200);
		this._server.StartServer();
		// Succeeds only if the same server object can listen again on the same port after
		// StopServer.
		Message response = await this.SendWhenListening(request);
		this._server.StopServer();

		Assert.Equal(MessageType.Response, response.MessageType);
	}
}
