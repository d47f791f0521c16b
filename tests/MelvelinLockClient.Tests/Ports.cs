using System.Net;
using System.Net.Sockets;

namespace Melvelin.Security.Tests;

internal static class Ports
{
	/// <summary>
	/// A port on 127.0.0.1 that no one listens on.
	/// </summary>
	public static int Free()
	{
		// Port 0 lets the system pick an unused port, and Stop frees it again for the caller.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}
