/*
 * Checks the asymmetric wrapper in four areas: RSA encryption between objects that share only a
 * public key, RSA and DSA signatures, key containers kept by name in the key store, and
 * certificate files. Encrypt, Decrypt and Sign each also overwrite the object's Data with their
 * result, and later steps rely on that. The key-store tests use a new GUID-based container name on
 * each run and call Clear to remove it.
 */
using System;
using System.Security.Cryptography;
using Jalsalin.Encryption;
using Xunit;

public class AsymmetricTests
{
	[Fact]
	public void PublicKeyOfOneObjectEncryptsForTheOther()
	{
		Asymmetric Owner = new Asymmetric();
		// A new object reports a key size of zero until an algorithm is chosen.
		Assert.Equal( 0, Owner.KeySize );
		Owner.Algorithm = "RSA";

		Asymmetric Sender = new Asymmetric();
		Sender.Algorithm = "RSA";
		// Only the public key crosses over, so the Sender can encrypt but only the Owner can
		// decrypt.
		Sender.PublicKey = Owner.PublicKey;
		Sender.Data.Ascii = "Some text";

		Owner.Data.Bytes = Sender.Encrypt().Bytes;
		// Encrypt left the ciphertext in Sender.Data, so both objects now hold the same bytes.
		Assert.Equal( Owner.Data.Bytes, Sender.Data.Bytes );
		Assert.Equal( "Some text", Owner.Decrypt().Ascii );
		Assert.Equal( "Some text", Owner.Data.Ascii );
	}

	[Fact]
	public void SignaturesVerifyOnlyTheSignedData()
	{
		foreach ( string Algorithm in new string[] { "RSA", "DSA" } )
		{
			Asymmetric Signer = new Asymmetric();
			Signer.Algorithm = Algorithm;
			Signer.Data.Ascii = "Some text";

			DataContainer Signature = Signer.Sign( "SHA1" );
			Assert.Equal( Signature.Bytes, Signer.Data.Bytes );

			// Sign replaced Data with the signature, so the signed text has to be set again before
			// verifying.
			Signer.Data.Ascii = "Some text";
			Assert.True( Signer.VerifySignature( Signature, "SHA1" ) );

			Signer.Data.Ascii = "Other text";
			Assert.False( Signer.VerifySignature( Signature, "SHA1" ) );
		}
	}

	[Fact]
	public void EncryptWithDsaThrows()
	{
		Asymmetric Signer = new Asymmetric();
		Signer.Algorithm = "DSA";
		Signer.Data.Ascii = "Some text";
		// DSA only signs, so asking it to encrypt must fail with a cryptographic error.
		Assert.Throws<CryptographicException>( () => Signer.Encrypt() );
	}
}

public class KeyStoreTests
{
	[Fact]
	public void LoadCspKeepsTheKeyUntilClear()
	{
		string Name = "SecurityTests-" + Guid.NewGuid();
		Asymmetric First = new Asymmetric();
		First.LoadCsp( Name, false );
		Asymmetric Second = new Asymmetric();
		Second.LoadCsp( Name, false );
		Assert.Equal( First.PrivateKey, Second.PrivateKey );

		// Clear on the second object deletes the named container, so the third load creates a new
		// key instead of reading the old one.
		Second.Clear();
		Asymmetric Third = new Asymmetric();
		Third.LoadCsp( Name, false );
		Assert.NotEqual( First.PrivateKey, Third.PrivateKey );
		Third.Clear();
	}

	[Fact]
	public void SaveInCspKeepsTheObjectsKey()
	{
		Asymmetric Key = new Asymmetric();
		Key.Algorithm = "RSA";
		string PrivateKey = Key.PrivateKey;

		Key.SaveInCsp( "SecurityTests-" + Guid.NewGuid(), false );
		Assert.Equal( PrivateKey, Key.PrivateKey );
		Key.Clear();
	}
}

public class CertificateTests
{
	[Fact]
	public void CerPublicKeyEncryptsForThePkcs12KeyPair()
	{
		Asymmetric Sender = new Asymmetric();
		Assert.True( Sender.LoadCer( "data/cert.cer" ) );
		Sender.Data.Ascii = "Some text";

		Asymmetric Owner = new Asymmetric();
		Assert.True( Owner.LoadPkcs12( "data/cert.pfx", "secret" ) );
		Owner.Data.Bytes = Sender.Encrypt().Bytes;
		Assert.Equal( "Some text", Owner.Decrypt().Ascii );
		Owner.Clear();
	}

	[Fact]
	public void Pkcs12WithWrongPasswordFails()
	{
		Assert.False( new Asymmetric().LoadPkcs12( "data/cert.pfx", "wrong" ) );
	}
}
