/*
 * Writes error messages to standard output, not standard error.
 */
using System;

namespace Melvelin.Security.Shared
{
    internal static class Logging
    {
        public static void LogError(string message)
        {
            Console.WriteLine(message);
        }
    }
}
