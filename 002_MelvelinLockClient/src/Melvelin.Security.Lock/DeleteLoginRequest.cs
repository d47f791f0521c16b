/*
 * A plain data holder with three settable strings: id, key and password.
 */
namespace Melvelin.Security.Lock;

public class DeleteLoginRequest
{
	public string Id { get; set; }

	public string Key { get; set; }

	public string Password { get; set; }
}
