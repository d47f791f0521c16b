using Melvelin.Security.Cryptography;
using Xunit;

namespace Melvelin.Security.Tests;

public class CryptographyTests
{
	[Fact]
	public void EncryptionEncodesToHexAndDecodesBack()
	{
		Encryption encryption = new Encryption();

		string encoded = encryption.Encode("Melvelin lock");

		Assert.Matches("^[0-9A-F]+$", encoded);
		Assert.Equal("Melvelin lock", encryption.Decode(encoded));
	}
}
