/*
 * Runs each client request once against a live server, in a fixed order. It connects, performs the
 * handshake, then does the lookups and the login. It then lists and deletes a login, and ends with
 * Stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melvelin.Security.Lock.Example;

/// <summary>
/// Connects a Client to the lock server at the ip and port given, asks it each job once and prints the answers.
///   dotnet run --project example -- <ip> <port>
/// </summary>
public static class Program
{
	public static async Task Main(string[] args)
	{
		Client client = new Client();
		// The handlers are attached before InitClient, so events raised while connecting reach the
		// console.
		client.ServerConnected += (sender, e) => Console.WriteLine("ServerConnected");
		client.ServerDisconnected += (sender, e) => Console.WriteLine("ServerDisconnected");
		client.MessageReceived += (sender, e) => Console.WriteLine("MessageReceived: " + e.Message.Subject + " " + e.Message.Data);
		// args[0] is the host and args[1] the port. Missing arguments or a non-numeric port throw
		// here. A false result returns before any request is sent.
		if (!client.InitClient(args[0], int.Parse(args[1])))
		{
			Console.WriteLine("No lock server at " + args[0] + ":" + args[1]);
			return;
		}

		Console.WriteLine("Handshake: " + await client.Handshake("sara"));
		Console.WriteLine("GetVersion: " + await client.GetVersion());
		// A null key prints as "no key".
		Console.WriteLine("GetKey: " + (await client.GetKey() ?? "no key"));
		List<LockInfo> locks = await client.GetLocks();
		Console.WriteLine("GetLocks: " + string.Join(", ", locks.Select(lockInfo => lockInfo.Serial + " #" + lockInfo.Number)));
		Console.WriteLine("GetOwners: " + string.Join(", ", await client.GetOwners()));
		Console.WriteLine("CheckHasMelvelinLock: " + await client.CheckHasMelvelinLock());
		LoginInfo login = await client.Login(new LoginRequest { Username = "sara", DatabaseName = "Accounts1405", ClientInfo = Environment.MachineName });
		Console.WriteLine("Login: " + (login == null ? "refused" : login.Id.ToString()));
		// This needs at least one lock, because an empty list makes locks[0] throw.
		List<UserLogin> logins = await client.GetLogins(new GetLoginsRequest { LockSerial = locks[0].Serial, LockNumber = locks[0].Number });
		Console.WriteLine("GetLogins: " + string.Join(", ", logins.Select(userLogin => userLogin.Username + " " + userLogin.Id)));
		// This deletes the first listed login, so GetLogins must have returned at least one.
		Console.WriteLine("DeleteLogin: " + await client.DeleteLogin(new DeleteLoginRequest { Id = logins[0].Id.ToString() }));
		client.Stop();
	}
}
