/*
 * Wraps a .NET asymmetric key in a COM-visible object: callers pick an algorithm by name or load
 * an RSA key from a certificate file, a PKCS#12 file or a named key container, fill Data, then
 * call Encrypt, Decrypt, Sign or VerifySignature. Each operation except verification overwrites
 * Data with its output as well as returning it, so a later call works on the previous result. The
 * operation methods treat the text "Not Yet Set" in _Algorithm as "no key yet".
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Jalsalin.Encryption
{
	/// <summary>
	/// ClassInterfaceType.None means COM clients reach this object only through IAsymmetric; the
	/// ProgId and Guid are its registration identity.
	/// </summary>
	[ ComVisible(true),
    ProgId("Jalsalin.Encryption.Asymmetric"),
    Guid("AAF88E95-8A27-4ae6-BA7E-0542A0FC7043"),
    ClassInterface(ClassInterfaceType.None)]
	public class Asymmetric : IAsymmetric
	{

		/// <summary>
		/// Null until Algorithm is set or a Load method runs; the casts below assume it is an
		/// RSACryptoServiceProvider or a DSACryptoServiceProvider.
		/// </summary>
		private AsymmetricAlgorithm _Key;
		private SerialValidator _LicenseChecker = new SerialValidator();

		// Texts
		private string _Algorithm = "Not Yet Set";
		private DataContainer _Data = new DataContainer();

		#region Public Method

		public Asymmetric()
		{
		}

		public string SerialNumber
		{
			set
			{
				_LicenseChecker.SetSerial( value );
			}
		}

		public int KeySize
		{
			get
			{
				// Tests the sentinel, not _Key, so after Clear this reports 0 even though _Key
				// still holds a provider object.
				if ( Algorithm == "Not Yet Set" )
					return 0;
				else
					return _Key.KeySize;
			}
			set
			{
				try
				{
					_Key.KeySize = value;
				}
				catch ( Exception )
				{
					throw new CryptographicException( "Invalid key size for the current encryption algorithm." );
				}
			}
		}

		public string PublicKey
		{
			get
			{
				return _Key.ToXmlString ( false );
			}
			set
			{
				try
				{
					_Key.FromXmlString ( value );
				}
				catch ( Exception )
				{
					throw new CryptographicException( "Invalid Key XML." );
				}
			}
		}

		public string PrivateKey
		{
			get
			{
				return _Key.ToXmlString ( true );
			}
			set
			{
				_Key.FromXmlString ( value );
			}
		}

		public string Algorithm
		{
			get
			{
				return _Algorithm;
			}
			set
			{
				// A name CryptoConfig does not know, or one for a non-asymmetric type, ends in the
				// catch before either field is assigned, so both keep their old values.
				try
				{
					/* Set 'this.Key' */
					_Key = ( AsymmetricAlgorithm ) CryptoConfig.CreateFromName ( value ) ?? throw new CryptographicException( "Invalid algorithm specified." );
					_Algorithm = value;
				}
				catch ( Exception )
				{
					throw new CryptographicException( "Invalid algorithm specified." );
				}
			}
		}

		public DataContainer Data
		{
			get
			{
				return _Data;
			}
		}

		// Encrypt
		public DataContainer Encrypt()
		{
			// Check parameters
			if ( Algorithm == "Not Yet Set" )
				throw new CryptographicException( "Please specify the encryption algorithm first." );
			else if ( Data.Length == 0 )
				throw new CryptographicException( "There is no data to encrypt." );
			else if ( _Key is DSACryptoServiceProvider )
				throw new CryptographicException( "DSA is only used for generating and verifying signatures." );
			else
			{
				// Runs only after the input checks pass, so bad input fails without the ten-second
				// pause.
				if ( _LicenseChecker.IsValid() == false )
					System.Threading.Thread.Sleep(10000);

				DataContainer RV = new DataContainer();

				// fOAEP false selects PKCS#1 v1.5 padding, so Data must fit in one block: 117
				// bytes for a 1024-bit key (128 minus 11).
				RV.Bytes = ( ( RSACryptoServiceProvider ) _Key ).Encrypt ( Data.Bytes, false );
				// Data and the returned container now share one array.
				Data.Bytes = RV.Bytes;

				return RV;
			}
		}

		public DataContainer Decrypt()
		{
			// Check parameters
			if ( Algorithm == "Not Yet Set" )
				throw new CryptographicException( "Please specify the encryption algorithm first." );
			else if ( Data.Length == 0 )
				throw new CryptographicException( "There is no data to encrypt." );
			else if ( _Key is DSACryptoServiceProvider )
				throw new CryptographicException( "DSA is only used for generating and verifying signatures." );
			else
			{
				// The license pause, the cast and the RSA call are all wrapped with the inner
				// exception kept; the parameter checks above are not.
				try
				{
					if ( _LicenseChecker.IsValid() == false )
						System.Threading.Thread.Sleep(10000);

					DataContainer RV = new DataContainer();
					RV.Bytes = ( ( RSACryptoServiceProvider ) _Key ).Decrypt ( Data.Bytes, false );
					Data.Bytes = RV.Bytes;

					return RV;
				}
				catch ( Exception Ex )
				{
					throw new CryptographicException( "An error occured decrypting the Data with the given Algorithm and Private Key.", Ex );
				}
			}
		}

		public DataContainer Sign(string hashName)
		{
			// Check parameters
			if ( this.Algorithm == "Not Yet Set" )
				throw new CryptographicException( "Please specify the encryption algorithm first." );
			if ( this.Data.Length == 0 )
				throw new CryptographicException( "There is no data to encrypt." );

			DataContainer RV = new DataContainer();

			// DSA ignores hashName and uses its fixed SHA-1; for RSA,
			// HashAlgorithm.Create(hashName) picks the digest.
			if ( _Key is DSACryptoServiceProvider )
				RV.Bytes = ( ( DSACryptoServiceProvider ) _Key ).SignData ( Data.Bytes );
			else
				RV.Bytes = ( ( RSACryptoServiceProvider ) _Key ).SignData ( Data.Bytes, HashAlgorithm.Create(hashName) );
			// Because Data now holds the signature, the original data must be put back into Data
			// before VerifySignature.
			Data.Bytes = RV.Bytes;

			return RV;
		}

		public bool VerifySignature(DataContainer signature, string hashName)
		{
			// Check parameters
			if ( Algorithm == "Not Yet Set" )
				throw new CryptographicException( "Please specify the encryption algorithm first." );
			if ( Data.Length == 0 )
				throw new CryptographicException( "There is no data to encrypt." );

			if ( _Key is DSACryptoServiceProvider )
				return ( ( DSACryptoServiceProvider ) _Key ).VerifyData ( Data.Bytes, signature.Bytes );
			else
				return ( ( RSACryptoServiceProvider ) _Key ).VerifyData ( Data.Bytes, HashAlgorithm.Create(hashName), signature.Bytes );
		}

		public bool LoadCer(string filename)
		{
			// Only the certificate's public key is imported, so Decrypt and Sign fail afterwards.
			X509Certificate Certificate = X509Certificate.CreateFromCertFile ( filename );
			return Load ( Certificate );
		}

		public bool LoadPkcs12(string filename, string password)
		{
			// The reader copies the private key into a new persisted container, which the provider
			// below opens by name.
			CertificateReader pkcs = new CertificateReader();
			if ( !pkcs.ImportPkcs12 ( filename, password ) )
				return false;

			CspParameters CP = new CspParameters();

			CP.KeyContainerName = pkcs.GetContainerName();
			CP.ProviderName = pkcs.GetProviderName();
			CP.ProviderType = pkcs.GetProviderType();

			_Algorithm = "RSA";
			_Key = new RSACryptoServiceProvider ( CP );

			return true;
		}

		public bool LoadCsp(string name, bool useMachineStore)
		{
			CspParameters cspParams = new CspParameters();
			cspParams.ProviderType = 1; // 1 == PROV_RSA_FULL
			cspParams.ProviderName = "Microsoft Base Cryptographic Provider v1.0";
			cspParams.KeyContainerName = name;
			if ( useMachineStore )
				cspParams.Flags = CspProviderFlags.UseMachineKeyStore;

			_Algorithm = "RSA";
			// Opening a named container creates a fresh key pair if it is empty; PersistKeyInCsp
			// keeps it there after disposal.
			_Key = new RSACryptoServiceProvider ( cspParams );
			((RSACryptoServiceProvider)_Key).PersistKeyInCsp = true;

			return true;
		}

		public void Clear()
		{
			if ( _Algorithm == "RSA" )
			{
				_Algorithm = "Not Yet Set";
				((RSACryptoServiceProvider)_Key).PersistKeyInCsp = false;
				// Turning persistence off before Clear deletes the key from its container,
				// including one saved by LoadCsp or SaveInCsp.
				_Key.Clear();
			}
		}

		public void SaveInCsp(string name, bool useMachineStore)
		{
			if ( Algorithm == "Not Yet Set" )
				throw new CryptographicException( "Please specify the encryption Algorithm first." );

			// Create a CSP container
			Asymmetric tempKey = new Asymmetric();
			tempKey.LoadCsp ( name, useMachineStore );

			// Import the RSA Key information from the old RSA provider
			((RSACryptoServiceProvider)tempKey._Key).ImportParameters( ( (RSACryptoServiceProvider)_Key ).ExportParameters( true ) );
			// Requires an RSA key with exportable private parameters; any key already in the named
			// container is replaced.
			_Key = tempKey._Key;
		}
		#endregion

		#region Private Methods

		private bool Load(X509Certificate Cer)
		{
			// Goes through the setter so a fresh provider replaces the old key; only modulus and
			// exponent are imported.
			Algorithm = "RSA";
			RSAParameters RSAKeyInfo = new RSAParameters();

			CertificateReader reader = new CertificateReader();
			reader.ReadPublicKey ( Cer );

			RSAKeyInfo.Modulus = reader.GetModulus();
			RSAKeyInfo.Exponent = reader.GetExponent();

			((RSACryptoServiceProvider)_Key).ImportParameters ( RSAKeyInfo );

			return true;
		}
		#endregion
	}
}
