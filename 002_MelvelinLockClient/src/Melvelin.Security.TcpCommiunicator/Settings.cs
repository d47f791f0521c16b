/*
 * Holds a process-wide flag, CryptoEnabled, that starts as true.
 */
namespace Melvelin.Security.TcpCommiunicator
{
    abstract class Settings
    {
        public static bool CryptoEnabled { get; set; } = true;
    }
}
