/*
 * Runs each Client request against a LockServer that the constructor starts on a free loopback
 * port and Dispose stops. xUnit makes a new instance for each test, so every test gets its own
 * server and a fresh copy of the data read from lock-data.json, and a login deleted in one test
 * never reaches another. Connect asserts the connection before handing the client on. The last two
 * tests check timing: refusals must come back before Client.Timeout, and a server that never
 * answers must make a request give its default once the timeout passes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melvelin.Security.Lock;
using Melvelin.Security.Lock.Server;
using Melvelin.Security.TcpCommiunicator;
using Xunit;

namespace Melvelin.Security.Tests;

/// <summary>
/// Each Client job against the stand-in lock server on 127.0.0.1, serving stubs/LockServer/lock-data.json.
/// </summary>
public class ClientTests : IDisposable
{
	private readonly int _port = Ports.Free();
	private readonly LockServer _server;

	public ClientTests()
	{
		// The data file is read from the test's output directory, so lock-data.json must be copied
		// there with the assembly.
		this._server = new LockServer("127.0.0.1", this._port, Path.Combine(AppContext.BaseDirectory, "lock-data.json"));
		this._server.Start();
	}

	public void Dispose()
	{
		this._server.Stop();
	}

	private Client Connect()
	{
		Client client = new Client();
		Assert.True(client.InitClient("127.0.0.1", this._port));
		return client;
	}

	[Fact]
	public void InitClientConnectsAndStopDisconnects()
	{
		Client client = new Client();
		List<string> events = new List<string>();
		client.ServerConnected += (sender, e) => events.Add("connected");
		client.ServerDisconnected += (sender, e) => events.Add("disconnected");

		Assert.True(client.InitClient("127.0.0.1", this._port));
		client.Stop();

		// The list is checked straight after Stop, so this passes only if Stop returns after the
		// disconnected event has been raised, with connected raised first.
		Assert.Equal(new[] { "connected", "disconnected" }, events);
	}

	[Fact]
	public void InitClientSaysFalseWhereNoServerListens()
	{
		// A fresh free port has no listener, so the connection is refused and InitClient is
		// expected to say false rather than throw.
		Assert.False(new Client().InitClient("127.0.0.1", Ports.Free()));
	}

	[Fact]
	public async Task Handshake()
	{
		Assert.True(await this.Connect().Handshake("sara"));
	}

	[Fact]
	public async Task GetVersion()
	{
		// Version, locks and owners come straight from the data file, so these expectations follow
		// its contents.
		Assert.Equal("1.4.2.0", await this.Connect().GetVersion());
	}

	[Fact]
	public async Task GetLocks()
	{
		List<LockInfo> locks = await this.Connect().GetLocks();

		Assert.Equal(new[] { "ML-20431 7", "ML-20432 12" }, locks.Select(lockInfo => lockInfo.Serial + " " + lockInfo.Number));
	}

	[Fact]
	public async Task GetOwners()
	{
		Assert.Equal(new[] { "Pars Trading Co.", "Arya Accounting" }, await this.Connect().GetOwners());
	}

	[Fact]
	public async Task GetLoginsOfOneLock()
	{
		List<UserLogin> logins = await this.Connect().GetLogins(new GetLoginsRequest { LockSerial = "ML-20431", LockNumber = "7" });

		Assert.Equal(new[] { "sara", "reza" }, logins.Select(login => login.Username));
		// CreateTime must survive the JSON trip from the data file to the client as this exact
		// date and time.
		Assert.Equal(new DateTime(2026, 11, 2, 8, 30, 0), logins[0].CreateTime);
	}

	[Fact]
	public async Task DeleteLoginIsAnsweredAndNoticed()
	{
		Client client = this.Connect();
		List<Message> notices = new List<Message>();
		// Assert.Single below expects only the notice to be raised here, not the response to
		// DeleteLogin itself.
		client.MessageReceived += (sender, e) => notices.Add(e.Message);

		Assert.True(await client.DeleteLogin(new DeleteLoginRequest { Id = "c94a0f6d-2b8e-47d1-a3c5-5e6f1b7d9a42" }));

		Message notice = Assert.Single(notices);
		Assert.Equal("DeleteLogin", notice.Subject);
		Assert.Equal("c94a0f6d-2b8e-47d1-a3c5-5e6f1b7d9a42", notice.Data);
	}

	/// <summary>
	/// The stand-in refuses as a licence server does; each refusal is an answer, not a time-out.
	/// </summary>
	[Fact]
	public async Task KeyLoginAndLockCheckAreAnsweredWithRefusals()
	{
		Client client = this.Connect();
		Stopwatch stopwatch = Stopwatch.StartNew();

		Assert.Null(await client.GetKey());
		Assert.Null(await client.Login(new LoginRequest { Username = "sara" }));
		Assert.False(await client.CheckHasMelvelinLock());

		// One stopwatch spans all three requests: if any had waited for its time-out, the total
		// would reach Client.Timeout.
		Assert.True(stopwatch.ElapsedMilliseconds < client.Timeout, "a request timed out");
	}

	[Fact]
	public async Task UnansweredRequestGivesDefaultAfterTimeout()
	{
		int port = Ports.Free();
		// No MessageReceived handler is attached, so this server accepts the connection but
		// answers nothing.
		ClientCommunicator silentServer = new ClientCommunicator("127.0.0.1", port);
		silentServer.StartServer();
		try
		{
			// A short timeout keeps the test quick; the assertions below read Timeout as
			// milliseconds.
			Client client = new Client { Timeout = 300 };
			Assert.True(client.InitClient("127.0.0.1", port));
			Stopwatch stopwatch = Stopwatch.StartNew();

			Assert.Null(await client.GetVersion());

			// The 290 ms floor allows for timer resolution just under the 300 ms timeout, and 3000
			// ms caps a wait that runs far past it.
			Assert.InRange(stopwatch.ElapsedMilliseconds, 290, 3000);
		}
		finally
		{
			silentServer.StopServer();
		}
	}
}
