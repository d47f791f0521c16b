/*
 * Checks round trips through the cryptography classes and what each gives for input it cannot
 * read: Encryption's hex encoding, object encryption and hashing, AESCrypto, RSACrypto, General's
 * Base64 conversion and Utilities' token and string encryption. xUnit creates the Encryption field
 * anew for each test, and the other classes are built inside the tests that use them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MELREMEX.Credibility.Base.Cryptography;
using Melvelin.Security.Cryptography;
using Melvelin.Security.TcpCommiunicator;
using Xunit;

namespace Melvelin.Security.Tests;

public class CryptographyTests
{
	private readonly Encryption _encryption = new Encryption();

	[Fact]
	public void EncryptionEncodesToHexAndDecodesBack()
	{
		string encoded = this._encryption.Encode("Melvelin lock");

		// Encode's output is expected to hold uppercase hexadecimal digits only.
		Assert.Matches("^[0-9A-F]+$", encoded);
		Assert.Equal("Melvelin lock", this._encryption.Decode(encoded));
	}

	[Fact]
	public void EncodeAndDecodeGiveNoTextForWhatTheyCannotRead()
	{
		Assert.Equal(string.Empty, this._encryption.Encode(string.Empty));
		Assert.Equal(string.Empty, this._encryption.Decode(string.Empty));
		// Text that is not hex decodes to an empty string, while well-formed hex that is not a
		// valid cipher decodes to null, so callers meet both results.
		Assert.Equal(string.Empty, this._encryption.Decode("not hex"));
		Assert.Null(this._encryption.Decode("00FF00FF00FF00FF00FF00FF00FF00FF"));
	}

	[Fact]
	public void EncryptionDecryptsStringsNumbersAndArraysOfDates()
	{
		// The dates are encrypted as an array, so Decrypt must restore the array type as well as
		// each element.
		DateTime[] dates = { new DateTime(2026, 12, 11), new DateTime(1404, 9, 20) };

		Assert.Equal("Melvelin", this._encryption.Decrypt(this._encryption.Encrypt("Melvelin")));
		// Decrypt returns an object, and boxed 42 compares equal only if it comes back as an int,
		// not a long or another number type.
		Assert.Equal(42, this._encryption.Decrypt(this._encryption.Encrypt(42)));
		Assert.Equal(dates, this._encryption.Decrypt(this._encryption.Encrypt(dates)));
	}

	[Fact]
	public void DecryptRefusesTypesOutsideTheBinder()
	{
		byte[] encrypted = this._encryption.Encrypt(new List<int> { 1, 2 });

		// Encrypting a List<int> succeeds, so the null from Decrypt comes from the type it reads
		// back, not from empty input.
		Assert.NotEmpty(encrypted);
		Assert.Null(this._encryption.Decrypt(encrypted));
	}

	[Fact]
	public void HashIsSha384InHex()
	{
		// The expected value is the SHA-384 digest of "abc" as uppercase hex: 48 bytes, 96
		// characters.
		Assert.Equal("CB00753F45A35E8BB5A03D699AC65007272C32AB0EDED1631A8B605A43FF5BED8086072BA1E7CC2358BAECA134C825A7", this._encryption.Hash("abc"));
	}

	[Fact]
	public void AesDecryptsItsCipherAndNothingElse()
	{
		AESCrypto aes = new AESCrypto();
		string cipher = aes.Encrypt("شماره سریال");

		// Two encryptions of the same non-ASCII text must differ, yet each must decrypt back to
		// it.
		Assert.NotEqual(cipher, aes.Encrypt("شماره سریال"));
		Assert.Equal("شماره سریال", aes.Decrypt(cipher));
		// Input that is not a cipher decrypts to null rather than throwing.
		Assert.Null(aes.Decrypt("not a cipher"));
	}

	[Fact]
	public void RsaDecryptsTextAndBytesAndKeepsNull()
	{
		RSACrypto rsa = new RSACrypto();
		byte[] data = Encoding.UTF8.GetBytes("lock key");

		Assert.Equal("Melvelin", rsa.Decrypt(rsa.Encrypt("Melvelin")));
		Assert.Equal(data, rsa.Decrypt(rsa.Encrypt(data)));
		// Null passes through encryption and decryption as null instead of throwing.
		Assert.Null(rsa.Encrypt((string)null));
		Assert.Null(rsa.Decrypt((string)null));
	}

	[Fact]
	public void GeneralConvertsToBase64AndBack()
	{
		// The eight expected characters stand for six bytes, two for each letter of Mel, so the
		// text is encoded at two bytes a character.
		Assert.Equal("TQBlAGwA", General.ConvertToBase64("Mel"));
		Assert.Equal("Mel", General.ConvertFromBase64("TQBlAGwA"));
		// Text that is not Base64 gives an empty string, not an exception.
		Assert.Equal(string.Empty, General.ConvertFromBase64("not base64"));
	}

	[Fact]
	public void UtilitiesTokenHoldsDeviceIdAndTimestamp()
	{
		// The token is three fields joined by '*': a non-empty device id, a time that
		// DateTime.FromBinary reads, and an empty last field.
		string[] parts = Utilities.GenerateToken().Split('*');

		Assert.Equal(3, parts.Length);
		Assert.NotEmpty(parts[0]);
		// The time must fall in the minute before the check, which ends at DateTime.Now.
		Assert.InRange(DateTime.FromBinary(long.Parse(parts[1])), DateTime.Now.AddMinutes(-1), DateTime.Now);
		Assert.Equal(string.Empty, parts[2]);
	}

	[Fact]
	public void UtilitiesEncryptsAndDecryptsStrings()
	{
		string cipher = Utilities.EncryptString("token");

		Assert.NotEqual("token", cipher);
		Assert.Equal("token", Utilities.DecryptString(cipher));
	}
}
