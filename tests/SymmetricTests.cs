/*
 * Checks the symmetric wrapper with Rijndael, using a helper that builds an object from a key and
 * starting data. Encrypt, Decrypt and Hash each leave their result in Data as well as returning
 * it. A wrong key, an empty key or an unknown algorithm name surfaces as a CryptographicException.
 */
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
		Symmetric Cipher = Rijndael( "secret", System.Text.Encoding.ASCII.GetBytes( "Some text" ) );
		DataContainer Encrypted = Cipher.Encrypt();
		Assert.NotEqual( "Some text", Encrypted.Ascii );
		Assert.Equal( Encrypted.Bytes, Cipher.Data.Bytes );

		Assert.Equal( "Some text", Cipher.Decrypt().Ascii );
		Assert.Equal( "Some text", Cipher.Data.Ascii );
		// The test expects a key padded with trailing spaces to decrypt the same ciphertext as the
		// unpadded key.
		Assert.Equal( "Some text", Rijndael( "secret          ", Encrypted.Bytes ).Decrypt().Ascii );
		Assert.Throws<CryptographicException>( () => Rijndael( "other", Encrypted.Bytes ).Decrypt() );

		// With no vector the key's bytes serve as one; setting a vector then leaves the key alone
		Cipher.Vector.Ascii = "vector";
		Assert.Equal( "secret", Cipher.Key.Ascii );
	}

	[Fact]
	public void EncryptWithNoKeyOrUnknownAlgorithmThrows()
	{
		Symmetric Cipher = Rijndael( "", new byte[] { 1 } );
		Assert.Throws<CryptographicException>( () => Cipher.Encrypt() );

		// A rejected name throws and leaves the previously set algorithm in place.
		Assert.Throws<CryptographicException>( () => Cipher.Algorithm = "NoSuchAlgorithm" );
		Assert.Equal( "Rijndael", Cipher.Algorithm );
	}

	[Fact]
	public void HashIsMd5()
	{
		Symmetric Hasher = new Symmetric();
		Hasher.Data.Ascii = "abc";
		// Hash returns the well-known MD5 digest of "abc" and also stores it back in Data.
		Assert.Equal( "900150983CD24FB0D6963F7D28E17F72", Hasher.Hash().Hex );
		Assert.Equal( "900150983CD24FB0D6963F7D28E17F72", Hasher.Data.Hex );
	}
}
