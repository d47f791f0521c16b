/*
 * Encrypts strings or bytes with a new RSA key made on each call, and packs that key's private CSP
 * blob into the output so that Decrypt can recover it. The string overloads wrap the byte
 * overloads with UTF-8 and Base64, and return null for null input. The output is laid out as the
 * ciphertext, then the private blob, then the blob's length as a 4-byte BitConverter integer.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace MELREMEX.Credibility.Base.Cryptography
{
    internal class RSACrypto
    {
        public string Encrypt(string plainText)
        {
            if (plainText == null)
                return null;
            var plainBytes = Encoding.UTF8.GetBytes(plainText);
            var cipherBytes = Encrypt(plainBytes);
            var cipherText = Convert.ToBase64String(cipherBytes);
            return cipherText;
        }

        public string Decrypt(string cipherText)
        {
            if (cipherText == null)
                return null;
            var cipherBytes = Convert.FromBase64String(cipherText);
            var plainBytes = Decrypt(cipherBytes);
            var plainText = Encoding.UTF8.GetString(plainBytes);
            return plainText;
        }

        public byte[] Encrypt(byte[] data)
        {
            var rsa = new RSACryptoServiceProvider();
            var publicKeyCsp = rsa.ExportCspBlob(false);
            var privateKeyCsp = rsa.ExportCspBlob(true);
            rsa.ImportCspBlob(publicKeyCsp);
            // The false argument selects PKCS#1 v1.5 padding rather than OAEP.
            var cipherData = rsa.Encrypt(data, false);
            var pskLength = privateKeyCsp.Length;
            var pskLengthBytes = BitConverter.GetBytes(pskLength);
            // For example, a 128-byte ciphertext with a 596-byte blob gives 128 + 596 + 4 = 728
            // bytes.
            cipherData = cipherData.Concat(privateKeyCsp).Concat(pskLengthBytes).ToArray();
            return cipherData;
        }

        public byte[] Decrypt(byte[] data)
        {
            var pskLengthBytes = new byte[4];
            Array.Copy(data, data.Length - pskLengthBytes.Length, pskLengthBytes, 0, pskLengthBytes.Length);
            var pskLength = BitConverter.ToInt32(pskLengthBytes, 0);
            var privateKeyCsp = new byte[pskLength];
            // The blob ends just before the 4-byte length field, so trimming both leaves only the
            // ciphertext.
            Array.Copy(data, data.Length - pskLengthBytes.Length - pskLength, privateKeyCsp, 0, pskLength);
            Array.Resize(ref data, data.Length - pskLengthBytes.Length - pskLength);
            // Importing the blob replaces the generated 2048-bit key with the stored one.
            var rsa = new RSACryptoServiceProvider(2048);
            rsa.ImportCspBlob(privateKeyCsp);
            var plainData = rsa.Decrypt(data, false);
            return plainData;
        }
    }
}
