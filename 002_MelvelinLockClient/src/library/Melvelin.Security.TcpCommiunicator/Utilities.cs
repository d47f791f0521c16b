using Newtonsoft.Json;
using System.Net.Sockets;

namespace Melvelin.Security.TcpCommiunicator
{
    internal sealed partial class Utilities
    {
        private static Cryptography.AESCrypto _aes;

        public static string GenerateToken()
        {
            return DataStore.DataStore.GetDeviceIdentifier() + "*" + GetTimestamp().ToBinary() + "*";
        }
        public static string EncryptString(string textToCrypt)
        {
            return Melvelin.Security.Cryptography.CryptographyBase.Encrypt(textToCrypt, GetCryptoKey());
        }
        public static string DecryptString(string textToDecrypt)
        {
            return Melvelin.Security.Cryptography.CryptographyBase.Decrypt(textToDecrypt, GetCryptoKey());
        }

        private static bool _cryptoEnabled => DataStore.DataStore.CryptoEnabled;
    }
}
