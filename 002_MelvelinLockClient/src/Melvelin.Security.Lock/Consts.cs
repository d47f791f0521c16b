using System;

namespace Melvelin.Security.Lock;

internal class Consts
{
	public static Version MinimumServerVersion { get; } = new Version(1, 0, 0, 0);
}
