/*
 * Encrypts, decrypts or MD5-hashes the bytes in Data with a symmetric algorithm chosen by name,
 * taking key and IV from the Key and Vector containers. Encrypt and Decrypt first call
 * CheckProperties, which validates inputs and stretches or cuts key and IV to sizes the algorithm
 * accepts before setting them on the provider. Each operation replaces Data with its result and
 * returns it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;

namespace Jalsalin.Encryption
{
	[ ComVisible(true),
    ProgId("Jalsalin.Encryption.Symmetric"),
    Guid("AAF88E95-8A27-4ae6-BA7E-0542A0FC7038"),
    ClassInterface(ClassInterfaceType.None)]
	public class Symmetric : ISymmetric
	{
		public string SerialNumber
		{
			set
			{
				_LicenseChecker.SetSerial( value );
			}
		}

		/// <summary>
		/// Key, Data and Vector are get-only; callers fill them through Bytes, Hex, Base64 or Ascii
		/// on the returned container.
		/// </summary>
		public DataContainer Key
		{
			get
			{
				return _Key;
			}
		}

		public DataContainer Data
		{
			get
			{
				return _Data;
			}
		}

		public int KeySize
		{
			get
			{
				if ( Algorithm == "Not Yet Set" )
					return 0;
				else
					return _SymmetricKey.KeySize;
			}
			set
			{
				try
				{
					_SymmetricKey.KeySize = value;
				}
				catch ( Exception )
				{
					throw new CryptographicException( "Invalid key size for the current encryption algorithm." );
				}
			}
		}

		public DataContainer Vector
		{
			get
			{
				return _Vector;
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
				try
				{
					// A failed lookup, or a name for a non-symmetric algorithm, leaves both
					// _SymmetricKey and _Algorithm unchanged.
					_SymmetricKey = ( SymmetricAlgorithm ) CryptoConfig.CreateFromName ( value ) ?? throw new CryptographicException( "Invalid algorithm specified." );
					_Algorithm = value;
				}
				catch ( Exception )
				{
					throw new CryptographicException( "Invalid algorithm specified." );
				}
			}
		}

		private SerialValidator _LicenseChecker = new SerialValidator();
		private SymmetricAlgorithm _SymmetricKey;

		private DataContainer _Key = new DataContainer();
		private DataContainer _Data = new DataContainer();
		private DataContainer _Vector = new DataContainer();

		// Texts
		private string _Algorithm = "Not Yet Set";

		#region Public Methods
		public Symmetric()
		{}

		// Encrypt
		public DataContainer Encrypt()
		{
			// Key and IV are applied on every call, so edits to Key or Vector take effect on the
			// next operation.
			CheckProperties();

			if ( _LicenseChecker.IsValid() == false )
				System.Threading.Thread.Sleep(10000);

			MemoryStream memoryStream = new MemoryStream();
			using ICryptoTransform transform = _SymmetricKey.CreateEncryptor();
			using CryptoStream cryptoStream = new CryptoStream ( memoryStream, transform, CryptoStreamMode.Write );
			cryptoStream.Write ( Data.Bytes, 0, Data.Length );
			// Must precede ToArray so the padded final block is in the buffer; the using
			// declarations dispose the streams only at method end.
			cryptoStream.FlushFinalBlock();

			DataContainer RV = new DataContainer();
			RV.Bytes = memoryStream.ToArray();
			Data.Bytes = RV.Bytes;

			return RV;
		}

		public DataContainer Decrypt()
		{
			// Outside the try, so missing algorithm, key or data keep their own messages; errors
			// from the decryptor are wrapped below.
			CheckProperties();

			try
			{
				MemoryStream memoryStream = new MemoryStream();
				using ICryptoTransform transform = _SymmetricKey.CreateDecryptor();
				using CryptoStream cryptoStream = new CryptoStream ( memoryStream, transform, CryptoStreamMode.Write );
				cryptoStream.Write ( Data.Bytes, 0, Data.Length );
				cryptoStream.FlushFinalBlock();

				DataContainer RV = new DataContainer();
				RV.Bytes = memoryStream.ToArray();
				Data.Bytes = RV.Bytes;

				return RV;
			}
			catch ( Exception Ex )
			{
				throw new CryptographicException( "An error occured decrypting the data with the given algorithm and key.", Ex );
			}
		}

		public DataContainer Hash()
		{
			// Needs neither Algorithm nor Key; the 16-byte digest replaces Data, so hashing twice
			// hashes the digest.
			MD5CryptoServiceProvider Provider = new MD5CryptoServiceProvider();
			DataContainer RV = new DataContainer();

			RV.Bytes = Provider.ComputeHash ( Data.Bytes );
			Data.Bytes = RV.Bytes;

			return RV;
		}
		#endregion

		#region Private Methods
		private void CheckProperties()
		{
			// Check the algorithm

			if ( Algorithm == null || Algorithm == "Not Yet Set" )
				throw new CryptographicException( "The Cryptographic Algorithm has not been set." );

			// Check the key
			if ( Key.Length == 0 )
				throw new CryptographicException( "The Cryptographic Key is too short." );

			// Check IV
			DataContainer IV = Vector;
			// With no vector, the key bytes serve as IV and FitVector sizes them.
			if ( Vector.Length == 0 )
				IV = _Key;

			// Check Text
			if ( Data.Length == 0 )
				throw new CryptographicException( "There is no Data to encrypt." );

			_SymmetricKey.Key = FitKey ( Key.Bytes, _SymmetricKey );
			_SymmetricKey.IV = FitVector ( IV.Bytes, _SymmetricKey );
		}

		static byte[] FitKey(byte[] argKey, SymmetricAlgorithm symmetricAlgorithm)
		{
			// Steps through the first legal range from MinSize by SkipSize until reaching the
			// key's bit length or MaxSize, then copies into that many bytes, padding with spaces.
			// With Min 128, Max 256, Skip 64, a 20-byte key (160 bits) gives 128 then 192: 24
			// bytes, 4 of them spaces; a 40-byte key stops at 256 and is cut to 32 bytes.
			if ( symmetricAlgorithm.LegalKeySizes.Length > 0 )
			{
				// Key sizes are in bits

				int len = symmetricAlgorithm.LegalKeySizes[0].MinSize;

				for ( ; argKey.Length * 8 > len; len += symmetricAlgorithm.LegalKeySizes[0].SkipSize )
				{
					// A SkipSize of 0 allows one size, so the key is fitted to MinSize.
					if ( symmetricAlgorithm.LegalKeySizes[0].SkipSize == 0 )
						break;

					if ( len >= symmetricAlgorithm.LegalKeySizes[0].MaxSize )
						break;
				}

				byte[] RV = new byte[len/8];

				for ( int i = 0; i < len/8; i++ )
					if ( i < argKey.Length )
						RV[i] = argKey[i];
					else
						RV[i] = ( byte ) ' ';

				return RV;
			}
			else
				return argKey;
		}

		static byte[] FitVector(byte[] argVector, SymmetricAlgorithm symmetricAlgorithm)
		{

			// Reading IV makes the provider generate one if unset; only its length, one block, is
			// used, e.g. 8 input bytes for a 16-byte block gives 8 bytes plus 8 spaces.
			byte[] RV = new byte[symmetricAlgorithm.IV.Length];

			for ( int i = 0; i < symmetricAlgorithm.IV.Length; i++ )
				if ( i < argVector.Length )
					RV[i] = argVector[i];
				else
					RV[i] = ( byte ) ' ';

			return RV;
		}
		#endregion
	}
}
