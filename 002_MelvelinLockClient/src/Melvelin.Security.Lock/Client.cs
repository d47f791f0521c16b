/*
 * Wraps a ServerCommunicator in a request/response client. Each public call builds a Message with
 * a fresh Id, sends it and waits up to Timeout milliseconds for a reply whose RequestId matches
 * the sent command's id. Pending requests live in _requests until
 * ServerCommunicator_MessageReceived stores the matching reply, whose JSON Data is then
 * deserialized into the caller's result type; if no reply arrives, the call returns default(T).
 * Messages with an empty RequestId are not replies and are raised through the MessageReceived
 * event instead. InitClient must run before any request, because it creates the communicator.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Melvelin.Security.TcpCommiunicator;
using Melvelin.Security;

namespace Melvelin.Security.Lock
{
	public class Client
	{
		private ServerCommunicator _serverCommunicator;
		private string _ip;
		private int _port;
		/// <summary>
		/// Maps each pending command id to its reply; a null value means the reply has not arrived
		/// yet.
		/// </summary>
		private Dictionary<Guid, CommandEventArgs> _requests = new Dictionary<Guid, CommandEventArgs>();

		/// <summary>
		/// Milliseconds that GetResponse waits for a reply, applied to every request.
		/// </summary>
		private int _timeout = 5000;
		public int Timeout
		{
			get
			{
				return this._timeout;
			}
			set
			{
				this._timeout = value;
			}
		}

		public event EventHandler<EventArgs> ServerConnected;
		public event EventHandler<EventArgs> ServerDisconnected;
		public event EventHandler<CommandEventArgs> MessageReceived;

		public Client()
		{
		}

		/// <summary>
		/// Creates the communicator only when none exists, hooks its three events, then returns the
		/// result of Connect.
		/// </summary>
		public bool InitClient(string ip, int port)
		{
            this._ip = ip;
            this._port = port;
            if (this._serverCommunicator == null)
            {
                this._serverCommunicator = new ServerCommunicator(ip, port);
            }

            this._serverCommunicator.MessageReceived += new EventHandler<CommandEventArgs>(this.ServerCommunicator_MessageReceived);
            this._serverCommunicator.ServerConnected += new EventHandler(this.ServerCommunicator_ServerConnected);
            this._serverCommunicator.ServerDisconnected += new EventHandler(this.ServerCommunicator_ServerDisconnected);

            return this._serverCommunicator.Connect();
        }

		/// <summary>
		/// Setting the communicator to null lets the next InitClient build a new one for the given
		/// address.
		/// </summary>
		public void Stop()
		{
			this._serverCommunicator.Disconnect();
			this._serverCommunicator = null;
		}

		public async Task<bool> Handshake(string username)
		{
			JObject data = new JObject();
			data["username"] = username;
			return await this.SendRequest<bool>(Subjects.Handshake, data);
		}

		public async Task<string> GetVersion()
		{
			return await this.SendRequest<string>(Subjects.GetVersion);
		}

		public async Task<string> GetKey()
		{
			return await this.SendRequest<string>(Subjects.GetKey);
		}

		public async Task<List<LockInfo>> GetLocks()
		{
			return await this.SendRequest<List<LockInfo>>(Subjects.GetLocks);
		}

		public async Task<string[]> GetOwners()
		{
			return await this.SendRequest<string[]>(Subjects.GetOwners);
		}

		public async Task<bool> CheckHasMelvelinLock()
		{
            return await this.SendRequest<bool>(Subjects.CheckHasMelvelinLock);
        }

		public async Task<LoginInfo> Login(LoginRequest request)
		{
            return await this.SendRequest<LoginInfo>(Subjects.Login, request);
        }

		public async Task<List<UserLogin>> GetLogins(GetLoginsRequest request)
		{
			return await this.SendRequest<List<UserLogin>>(Subjects.GetLogins, request);
		}

		public async Task<bool> DeleteLogin(DeleteLoginRequest request)
		{
			return await this.SendRequest<bool>(Subjects.DeleteLogin, request);
		}

		/// <summary>
		/// When the response is null the result stays default(T), so a failed call returns false
		/// for Handshake and null for GetLocks or GetVersion.
		/// </summary>
		private async Task<T> SendRequest<T>(Subjects subject)
		{
			T result = default(T);
			Message message = new Message()
			{
				Id = Guid.NewGuid(),
				Subject = subject.ToString(),
				MessageType = MessageType.Request
			};
			Message response = await this.SendMessage(message, this._timeout);
			if (response != null)
			{
				result = JsonConvert.DeserializeObject<T>((string)response.Data);
			}
			return result;
		}

		/// <summary>
		/// Works like the overload above but also serializes data with ToJSONString into the
		/// message's Data.
		/// </summary>
		private async Task<T> SendRequest<T>(Subjects subject, object data)
		{
			T result = default(T);
			Message message = new Message()
			{
				Id = Guid.NewGuid(),
				Subject = subject.ToString(),
				MessageType = MessageType.Request,
				Data = data.ToJSONString()
			};
			Message response = await this.SendMessage(message, this._timeout);
			if (response != null)
			{
				result = JsonConvert.DeserializeObject<T>((string)response.Data);
			}
			return result;
		}

		/// <summary>
		/// On a successful send, returns the id the communicator recorded as its last command, or
		/// Guid.Empty otherwise; replies are matched against this id, not against message.Id.
		/// </summary>
		private async Task<Guid> SendMessage(Message message)
		{
            bool sent = await this._serverCommunicator.Send(message);
            Guid id;
            if (sent)
            {
                id = this._serverCommunicator.LastCommandId;
            }
            else
            {
                id = Guid.Empty;
            }
            return id;
		}

		private async Task<Message> SendMessage(Message message, int timeout)
		{
			Message result;
			try
			{
				// If no reply came within the timeout, GetResponse returns null, so reading
				// Message throws and the catch turns that into a null result.
				CommandEventArgs response = await this.GetResponse(await this.SendMessage(message));
				result = response.Message;
			}
			catch
			{
				Console.WriteLine("request timed out");
				result = null;
			}
			return result;
		}

		private async Task<CommandEventArgs> GetResponse(Guid id)
		{
			// The null placeholder registers the id, so MessageReceived will accept a reply for
			// it.
			this._requests[id] = null;
			CommandEventArgs result = null;
			// Polls until the message handler replaces the placeholder with the reply.
			Task task = Task.Run(delegate
            {
                while (this._requests[id] == null)
                {
                    Task.Yield();
                }

                result = this._requests[id];
            });
			// Returns after the reply or after _timeout milliseconds, whichever comes first; after
			// a timeout, result is still null.
			await this.Wait(task, this._timeout);
			// Removing the entry means later replies for this id are no longer stored.
			this._requests.Remove(id);
			return result;
		}

		private async Task Wait(Task task, int timeout)
		{
			await Task.WhenAny(new Task[] { task, Task.Delay(timeout) });
		}

		private void ServerCommunicator_ServerConnected(object sender, EventArgs e)
		{
			if (this.ServerConnected != null)
			{
				this.ServerConnected(this, e);
			}
		}

		private void ServerCommunicator_ServerDisconnected(object sender, EventArgs e)
		{
			if (this.ServerDisconnected != null)
			{
				this.ServerDisconnected(null, null);
			}
			// Clearing drops every pending id, so requests still waiting end with a null result.
			this._requests.Clear();
		}

		private void ServerCommunicator_MessageReceived(object sender, CommandEventArgs e)
		{
			// An empty RequestId marks an unsolicited message; any other message is a reply and is
			// stored only if its id is still pending.
			if (e.Message.RequestId == Guid.Empty)
			{
				if (this.MessageReceived != null)
				{
					this.MessageReceived(this, e);
				}
			}
			else if (this._requests.ContainsKey(e.Message.RequestId))
			{
				this._requests[e.Message.RequestId] = e;
			}
		}
	}
}
