/*
 * A plain data holder with a single settable username string.
 */
namespace Melvelin.Security.Lock;

public class HandshakeRequest
{
	public string Username { get; set; }
}
