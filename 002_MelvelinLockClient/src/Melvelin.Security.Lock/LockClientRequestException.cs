/*
 * An exception type that adds a read-only integer error code to the base exception.
 */
using System;

namespace Melvelin.Security.Lock;

public class LockClientRequestException : Exception
{
	public int ErrorCode { get; }
}
