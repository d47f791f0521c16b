/*
 * Turns strings and simple serializable objects into encrypted bytes or hex text and back. Encode
 * serializes a string with BinaryFormatter through Encrypt(object), encrypts the bytes with a
 * fixed AES-256 key in EncryptArray, and passes them to ArrayToHex. Decode runs the same path in
 * reverse through HexToArray, DecryptArray and a deserializer limited by SimpleTypesBinder.
 * Encode, Decode, Encrypt and Decrypt catch every exception and report failure as an empty string,
 * an empty array or null. The two password-based string methods take all their settings from the
 * caller and work apart from the byte-array path.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Melvelin.Security.Cryptography;

internal partial class Encryption
{

    public string Encode(string str)
    {
        try
        {
            // Only an exactly empty string returns early; null goes on to Encrypt(object), which
            // returns an empty array for null.
            if (str == string.Empty)
            {
                return string.Empty;
            }

            // With one argument this binds to the public Encrypt(object), not the private string
            // overload, so the string is serialized before it is encrypted.
            return ArrayToHex(this.Encrypt(str));
        }
        catch (System.Exception exception)
        {
            return string.Empty;
        }
    }

    public string Decode(string str)
    {
        try
        {
            // Empty hex text maps back to an empty string, mirroring Encode.
            if (str == string.Empty)
            {
                return string.Empty;
            }

            // A null from Decrypt casts to null, so Decode can return null as well as an empty
            // string. A payload that deserializes to a non-string type throws InvalidCastException
            // here and yields an empty string.
            return (string)this.Decrypt(HexToArray(str));
        }
        catch (System.Exception exception)
        {
            return string.Empty;
        }
    }

    public byte[] Encrypt(object obj)
    {
        try
        {
            if (obj == null)
            {
                // Null gives an empty array, the same value returned on any serialization or
                // encryption failure, so callers cannot tell the two apart.
                return [];
            }

            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, obj);

                // The whole serialized payload is encrypted in one pass; an empty array from
                // EncryptArray's failure path is returned unchanged.
                return this.EncryptArray(ms.ToArray());
            }
        }
        catch (System.Exception exception)
        {
            return [];
        }
    }

    public object Decrypt(byte[] encArray)
    {
        try
        {
            // DecryptArray returns null on null input or on any decryption failure, such as a
            // wrong key or bad padding, and that null is passed on.
            byte[] dencArray = this.DecryptArray(encArray);
            if (dencArray == null)
            {
                return null;
            }

            BinaryFormatter bf = new BinaryFormatter();
            // The binder is consulted for each type named in the stream; a type outside its
            // allowed set throws SerializationException, which the catch below turns into null.
            bf.Binder = new SimpleTypesBinder();
            using (MemoryStream ms = new MemoryStream(dencArray))
            {
                return bf.Deserialize(ms);
            }
        }
        catch (System.Exception exception)
        {
            return null;
        }
    }

    /// <summary>
    /// SHA-384 gives 48 bytes to ArrayToHex; Encoding.Default depends on the runtime, so non-ASCII
    /// input can hash differently on different runtimes.
    /// </summary>
    public string Hash(string str)
    {
        return ArrayToHex(SHA384.Create().ComputeHash(Encoding.Default.GetBytes(str)));
    }

    #region Methods

    private string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
        try
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            Rijndael rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Padding = PaddingMode.PKCS7;
            rijndaelCipher.Mode = CipherMode.CBC;

            // An exact, case-sensitive "MD5" or "SHA1" picks that hash for PBKDF2; any other
            // value, null included, falls back to SHA384.
            Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(passPhrase, Encoding.ASCII.GetBytes(saltValue), passwordIterations, hashAlgorithm == "MD5" ? HashAlgorithmName.MD5 : (hashAlgorithm == "SHA1" ? HashAlgorithmName.SHA1 : HashAlgorithmName.SHA384));
            // keySize is in bits, so 256 takes 32 derived bytes and 128 takes 16.
            byte[] keyBytes = password.GetBytes(keySize / 8);
            rijndaelCipher.KeySize = keySize;
            // Block size follows the key size, so the ASCII initVector must be keySize/8
            // characters long, for example 32 for 256; any other length throws and the method
            // returns an empty string.
            rijndaelCipher.BlockSize = keySize;
            rijndaelCipher.Key = keyBytes;
            rijndaelCipher.IV = Encoding.ASCII.GetBytes(initVector);

            // Text is encrypted as UTF-16, so the matching Decrypt must decode with
            // Encoding.Unicode and use the same passphrase, salt, hash name, iteration count, IV
            // and key size.
            byte[] plainTextBytes = Encoding.Unicode.GetBytes(plainText);
            using MemoryStream memoryStream = new MemoryStream();
            using CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelCipher.CreateEncryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // FlushFinalBlock writes the PKCS7-padded last block; reading the stream before this
            // would leave out the tail of the ciphertext.
            cryptoStream.FlushFinalBlock();

            return Convert.ToBase64String(memoryStream.ToArray());
        }
        catch (System.Exception exception)
        {
            return string.Empty;
        }
    }

    private string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
        try
        {
            // Null or empty input returns an empty string, the same value as a failed decryption.
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            // Text that is not valid Base64 throws here and ends in the empty-string return.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            Rijndael rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Padding = PaddingMode.PKCS7;
            rijndaelCipher.Mode = CipherMode.CBC;

            Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(passPhrase, Encoding.ASCII.GetBytes(saltValue), passwordIterations, hashAlgorithm == "MD5" ? HashAlgorithmName.MD5 : (hashAlgorithm == "SHA1" ? HashAlgorithmName.SHA1 : HashAlgorithmName.SHA384));
            byte[] keyBytes = password.GetBytes(keySize / 8);
            rijndaelCipher.KeySize = keySize;
            rijndaelCipher.BlockSize = keySize;
            rijndaelCipher.Key = keyBytes;
            rijndaelCipher.IV = Encoding.ASCII.GetBytes(initVector);

            using MemoryStream memoryStream = new MemoryStream(cipherTextBytes);
            using CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelCipher.CreateDecryptor(), CryptoStreamMode.Read);
            using MemoryStream decryptedStream = new MemoryStream();
            // A wrong key or IV usually shows up here as a padding error on the final block and is
            // reported as an empty string.
            cryptoStream.CopyTo(decryptedStream);
            byte[] plainTextBytes = decryptedStream.ToArray();

            return Encoding.Unicode.GetString(plainTextBytes);
        }
        catch (System.Exception exception)
        {
            return string.Empty;
        }
    }

    private byte[] EncryptArray(byte[] srcArray)
    {
        try
        {
            if (srcArray == null)
            {
                return [];
            }

            Rijndael rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Padding = PaddingMode.PKCS7;
            rijndaelCipher.Mode = CipherMode.CBC;

            // The key material, the salt and the IV below are all fixed, so the same input always
            // encrypts to the same bytes.
            byte[] EncryptionKey = Encoding.Unicode.GetBytes("<ENCRYPTION_KEY>");
            // PBKDF2 with SHA-384 and two iterations yields the 32-byte AES-256 key.
            Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(EncryptionKey, Encoding.Unicode.GetBytes("<ENCRYPTION_SALT>"), 2, HashAlgorithmName.SHA384);
            byte[] keyBytes = password.GetBytes(32);
            // Five bytes of the derived key are then replaced with fixed values. DecryptArray
            // repeats the same replacements, and changing them on one side only makes existing
            // data impossible to decrypt.
            keyBytes[0] = 108;
            keyBytes[12] = 84;
            keyBytes[20] = 112;
            keyBytes[29] = 232;
            keyBytes[22] = 198;
            rijndaelCipher.KeySize = 256;
            rijndaelCipher.BlockSize = 128;
            rijndaelCipher.Key = keyBytes;
            // The IV must be 16 bytes; UTF-16 uses two bytes per character, so the string must
            // hold 8 characters.
            rijndaelCipher.IV = Encoding.Unicode.GetBytes("<IV-16B>");

            using MemoryStream memoryStream = new MemoryStream();
            using CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelCipher.CreateEncryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(srcArray, 0, srcArray.Length);
            cryptoStream.FlushFinalBlock();

            return memoryStream.ToArray();
        }
        catch (System.Exception exception)
        {
            // Failure returns an empty array, while DecryptArray reports failure as null.
            return [];
        }
    }

    private byte[] DecryptArray(byte[] srcArray)
    {
        try
        {
            if (srcArray == null)
            {
                // Null input yields null, which Decrypt treats as failure.
                return null;
            }

            Rijndael rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Padding = PaddingMode.PKCS7;
            rijndaelCipher.Mode = CipherMode.CBC;

            // The key, salt, iteration count, replaced key bytes and IV must match EncryptArray
            // exactly.
            byte[] EncryptionKey = Encoding.Unicode.GetBytes("<ENCRYPTION_KEY>");
            Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(EncryptionKey, Encoding.Unicode.GetBytes("<ENCRYPTION_SALT>"), 2, HashAlgorithmName.SHA384);
            byte[] keyBytes = password.GetBytes(32);
            keyBytes[0] = 108;
            keyBytes[12] = 84;
            keyBytes[20] = 112;
            keyBytes[29] = 232;
            keyBytes[22] = 198;
            rijndaelCipher.KeySize = 256;
            rijndaelCipher.BlockSize = 128;
            rijndaelCipher.Key = keyBytes;
            rijndaelCipher.IV = Encoding.Unicode.GetBytes("<IV-16B>");

            using MemoryStream memoryStream = new MemoryStream(srcArray);
            using CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelCipher.CreateDecryptor(), CryptoStreamMode.Read);
            using MemoryStream decryptedStream = new MemoryStream();
            // With a mismatched key, decryption typically throws here on the final padded block,
            // and the method returns null.
            cryptoStream.CopyTo(decryptedStream);
            return decryptedStream.ToArray();
        }
        catch (System.Exception exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Limits what BinaryFormatter may rebuild in Decrypt to primitives, string, decimal, DateTime,
    /// Guid, TimeSpan and one-dimensional arrays of these.
    /// </summary>
    private sealed class SimpleTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // With throwOnError false, an unknown type comes back as null, and the check below
            // rejects it.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            // Arrays are judged by their element type, so int[] or string[] pass. A jagged array's
            // element type is itself an array, so it is rejected.
            Type elementType = type != null && type.IsArray ? type.GetElementType() : type;
            if (elementType == null || !(elementType.IsPrimitive || elementType == typeof(string) || elementType == typeof(decimal) || elementType == typeof(DateTime) || elementType == typeof(Guid) || elementType == typeof(TimeSpan)))
            {
                throw new SerializationException("Type not allowed: " + typeName);
            }

            return type;
        }
    }

    #endregion

}
