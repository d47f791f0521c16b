/*
 * A plain data holder pairing a lock serial with a lock number, both strings.
 */
namespace Melvelin.Security.Lock;

public class GetLoginsRequest
{
	public string LockSerial { get; set; }

	public string LockNumber { get; set; }
}
