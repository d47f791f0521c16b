/*
 * Static helpers for the communicator: a token built from the device identifier and the current
 * local time, plus string encryption and decryption through one shared AESCrypto instance.
 */
using Newtonsoft.Json;
using System.Net.Sockets;

namespace Melvelin.Security.TcpCommiunicator
{
    internal sealed partial class Utilities
    {
        private static Cryptography.AESCrypto _aes = new Cryptography.AESCrypto();

        public static string GenerateToken()
        {
            // ToBinary packs the tick count and the DateTime kind (local here) into one long, so
            // the token has the form identifier*number*.
            return DataStore.DataStore.GetDeviceIdentifier() + "*" + GetTimestamp().ToBinary() + "*";
        }
        public static string EncryptString(string textToCrypt)
        {
            return _aes.Encrypt(textToCrypt);
        }
        public static string DecryptString(string textToDecrypt)
        {
            return _aes.Decrypt(textToDecrypt);
        }

        private static bool _cryptoEnabled => Settings.CryptoEnabled;

        private static System.DateTime GetTimestamp()
        {
            return System.DateTime.Now;
        }
    }
}
