using System.Security.Cryptography;
using Jalsalin.Encryption;
using Xunit;

public class SymmetricTests
{
	private static Symmetric Rijndael(string key, byte[] data)
	{
		Symmetric RV = new Symmetric();
		RV.Algorithm = "Rijndael";
		RV.Key.Ascii = key;
		RV.Data.Bytes = data;
		return RV;
	}

	[Fact]
	public void EncryptThenDecryptGivesTheTextBack()
	{
		DataContainer Encrypted = Rijndael( "secret", System.Text.Encoding.ASCII.GetBytes( "Some text" ) ).Encrypt();
		Assert.NotEqual( "Some text", Encrypted.Ascii );

		Assert.Equal( "Some text", Rijndael( "secret", Encrypted.Bytes ).Decrypt().Ascii );
		Assert.Equal( "Some text", Rijndael( "secret          ", Encrypted.Bytes ).Decrypt().Ascii );
		Assert.Throws<CryptographicException>( () => Rijndael( "other", Encrypted.Bytes ).Decrypt() );
	}

	[Fact]
	public void EncryptWithNoKeyThrows()
	{
		Symmetric Cipher = Rijndael( "", new byte[] { 1 } );
		Assert.Throws<CryptographicException>( () => Cipher.Encrypt() );
	}

	[Fact]
	public void HashIsMd5()
	{
		Symmetric Hasher = new Symmetric();
		Hasher.Data.Ascii = "abc";
		Assert.Equal( "900150983CD24FB0D6963F7D28E17F72", Hasher.Hash().Hex );
	}
}
