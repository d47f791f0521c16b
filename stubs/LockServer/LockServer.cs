// Stand-in for the Melvelin lock server and the hardware lock it reads, neither of which can be had here.
// It serves the lock protocol through the library's own ClientCommunicator and answers from a data file.
// It stands in for a licence server too, so it always refuses: no key, no login and no Melvelin lock.
//   dotnet run --project stubs/LockServer -- <ip> <port> [data file]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Melvelin.Security.TcpCommiunicator;
using Newtonsoft.Json;

namespace Melvelin.Security.Lock.Server;

public class LockData
{
	public string Version { get; set; }

	public List<LockInfo> Locks { get; set; }

	public string[] Owners { get; set; }

	public List<UserLogin> Logins { get; set; }
}

public class LockServer
{
	private readonly LockData _data;
	private readonly ClientCommunicator _communicator;
	private readonly List<Guid> _clients = new List<Guid>();

	public LockServer(string ip, int port, string dataFile)
	{
		this._data = JsonConvert.DeserializeObject<LockData>(File.ReadAllText(dataFile));
		this._communicator = new ClientCommunicator(ip, port);
		this._communicator.ClientConnected += (sender, e) => { lock (this._clients) this._clients.Add(e.ClientMetadata.Guid); };
		this._communicator.ClientDisconnected += (sender, e) => { lock (this._clients) this._clients.Remove(e.ClientMetadata.Guid); };
		this._communicator.MessageReceived += this.Communicator_MessageReceived;
	}

	public static void Main(string[] args)
	{
		string dataFile = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "lock-data.json");
		new LockServer(args[0], int.Parse(args[1]), dataFile).Start();
		Console.WriteLine("Lock server stand-in listening on " + args[0] + ":" + args[1] + "; Ctrl+C stops it.");
		Thread.Sleep(Timeout.Infinite);
	}

	public bool Start()
	{
		return this._communicator.StartServer();
	}

	public void Stop()
	{
		this._communicator.StopServer();
	}

	private async void Communicator_MessageReceived(object sender, CommandEventArgs e)
	{
		Message request = e.Message;
		Console.WriteLine("RECEIVE << " + request.Subject + " " + request.Data);
		Message response = new Message { Id = Guid.NewGuid(), MessageType = MessageType.Response, Subject = request.Subject, RequestId = request.Id, Status = Status.Success };
		Message notice;
		lock (this._data)
		{
			response.Data = JsonConvert.SerializeObject(this.Answer(request, response, out notice));
		}

		if (notice != null)
		{
			Guid[] clients;
			lock (this._clients)
			{
				clients = this._clients.ToArray();
			}
			foreach (Guid client in clients)
			{
				await this._communicator.Send(notice, client);
			}
		}
		await this._communicator.Send(response, e.ClientMetadata.Guid);
	}

	/// <summary>
	/// The answer to a request by its subject; a removed login gives a notice for every client.
	/// </summary>
	private object Answer(Message request, Message response, out Message notice)
	{
		string data = (string)request.Data;
		notice = null;
		Enum.TryParse(request.Subject, out Subjects subject);
		switch (subject)
		{
			case Subjects.Handshake:
				return !string.IsNullOrEmpty(JsonConvert.DeserializeObject<HandshakeRequest>(data).Username);
			case Subjects.GetVersion:
				return this._data.Version;
			case Subjects.GetLocks:
				return this._data.Locks;
			case Subjects.GetOwners:
				return this._data.Owners;
			case Subjects.GetLogins:
				GetLoginsRequest filter = JsonConvert.DeserializeObject<GetLoginsRequest>(data);
				return this._data.Logins.Where(login => login.LockSerial == filter.LockSerial && login.LockNumber == filter.LockNumber).ToList();
			case Subjects.DeleteLogin:
				string id = JsonConvert.DeserializeObject<DeleteLoginRequest>(data).Id;
				if (this._data.Logins.RemoveAll(login => login.Id.ToString() == id) == 0)
				{
					return false;
				}
				notice = new Message { Id = Guid.NewGuid(), Subject = request.Subject, Data = id };
				return true;
			case Subjects.CheckHasMelvelinLock:
				response.Status = Status.Error;
				return false;
			default:
				// GetKey and Login: a licence server's stand-in always refuses
				response.Status = Status.Error;
				return null;
		}
	}
}
