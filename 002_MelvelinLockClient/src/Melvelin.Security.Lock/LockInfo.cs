/*
 * A plain data holder for a lock's serial and number, both kept as strings.
 */
namespace Melvelin.Security.Lock;

public class LockInfo
{
	public string Serial { get; set; }

	public string Number { get; set; }
}
