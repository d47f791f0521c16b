using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Melvelin.Security.Cryptography;

/// <summary>
/// کلاسی شکل‌گرفته برای کدکردن و همچنین بازکردن کدهای تهیه‌شده با استفاده از روش AES256
/// جهت صدورمجوز و همچنین تهیه کدهای سریال
/// </summary>
internal class AESCrypto
{
		/// <summary>
		/// این متد به تبدیل رشته عبارت به کد کردن موارد
		/// </summary>

	public string Encrypt(string plainText)
	{
		string flag = "Melvelin";
		// Decrypt builds identical key bytes; change both or existing ciphertexts stop decrypting.
		byte[] keyBytes = Encoding.UTF8.GetBytes("<AES_KEY_PART_1>" + flag + "<AES_KEY_PART_2>" + flag);
		byte[] saltBytes = this.GenerateRandomBytes(32);
		Rijndael rijndael = Rijndael.Create();
		// Salt length, iterations and hash must match Decrypt. The first 32 derived bytes form the
		// key and the next 16 the IV, so keep this order.
		DeriveBytes key = new Rfc2898DeriveBytes(keyBytes, saltBytes, 10, HashAlgorithmName.SHA384);
		rijndael.Key = key.GetBytes(32);
		rijndael.IV = key.GetBytes(16);
		rijndael.Mode = CipherMode.CBC;
		// This runs outside the try, so a null plainText throws rather than returning null.
		byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
		try
		{
			byte[] encText;
			ICryptoTransform encryptor = rijndael.CreateEncryptor();
			using MemoryStream memoryStream = new MemoryStream();
			using CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
			cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
			// Writes the final padded block before ToArray reads the stream.
			cryptoStream.FlushFinalBlock();
			encText = memoryStream.ToArray();
			if (rijndael != null)
				rijndael.Clear();
			// Layout is a 32-byte salt, then ciphertext. A 5-byte plaintext pads to 16 bytes,
			// giving 48 bytes or 64 Base64 characters.
			byte[] encBytes = new byte[encText.Length + 32];
			Buffer.BlockCopy(saltBytes, 0, encBytes, 0, saltBytes.Length);
			Buffer.BlockCopy(encText, 0, encBytes, saltBytes.Length, encText.Length);
			return Convert.ToBase64String(encBytes);
		}
		catch (Exception)
		{
			return null;
		}
	}

		/// <summary>
		/// این متد به تبدیل از کد به رشته عبارت پشتیبانی می‌کند
		/// </summary>

	public string Decrypt(string cipherText)
	{
		string flag = "Melvelin";
		byte[] keyBytes = Encoding.UTF8.GetBytes("<AES_KEY_PART_1>" + flag + "<AES_KEY_PART_2>" + flag);
		Rijndael rijndael = Rijndael.Create();
		try
		{
			byte[] encBytes = Convert.FromBase64String(cipherText);
			byte[] saltBytes = new byte[32];
			// Input under 32 bytes gives a negative length; like bad Base64 or padding, it ends in
			// null.
			byte[] encText = new byte[encBytes.Length - 32];
			Buffer.BlockCopy(encBytes, 0, saltBytes, 0, saltBytes.Length);
			Buffer.BlockCopy(encBytes, saltBytes.Length, encText, 0, encText.Length);
			DeriveBytes key = new Rfc2898DeriveBytes(keyBytes, saltBytes, 10, HashAlgorithmName.SHA384);
			rijndael.Key = key.GetBytes(32);
			rijndael.IV = key.GetBytes(16);
			rijndael.Mode = CipherMode.CBC;
			byte[] plainText;
			ICryptoTransform decryptor = rijndael.CreateDecryptor();
			using MemoryStream inputStream = new MemoryStream(encText);
			using CryptoStream cryptoStream = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read);
			using MemoryStream outputStream = new MemoryStream();
			cryptoStream.CopyTo(outputStream);
			plainText = outputStream.ToArray();
			if (rijndael != null)
				rijndael.Clear();
			return Encoding.UTF8.GetString(plainText);
		}
		catch (Exception)
		{
			return null;
		}
	}

		/// <summary>
		/// این متد به تولید بایت بصورت تصادفی از طریق یک متغیر انجام می‌گیرد
		/// </summary>

	private byte[] GenerateRandomBytes(int length)
	{
		byte[] bytes = new byte[length];
		using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
			generator.GetBytes(bytes);
		return bytes;
	}

}
