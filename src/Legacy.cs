/*
 * Support types for the encryption classes: a hex codec, the DataEncoder behind DataContainer's
 * text and file conversions, the serial check that Asymmetric and Symmetric consult, a helper that
 * pulls RSA keys from certificates and PKCS#12 files, and two plain marshalling structs.
 * DataEncoder.FromHex relies on HexCodec to reject non-hex characters before parsing, and
 * SerialValidator uses both HexCodec and DataContainer. CertificateReader's getters hold data only
 * after ImportPkcs12 or ReadPublicKey.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Jalsalin.Encryption;

#region HexCodec

class HexCodec
{
	public HexCodec()
	{
	}

	/// <summary>
	/// Counts whole byte pairs among hex characters, skipping others: "A1-B2C" has five hex digits,
	/// so 2.
	/// </summary>
	public static int CountHexBytes(String str)
	{
		int byteCount = 0;
		foreach (char chr in str)
		{
			if (IsHex(chr)) byteCount++;
		}

		// Ignore a trailing unpaired hex character
		if ((byteCount % 2) != 0) byteCount--;
		return byteCount / 2;
	}

	/// <summary>
	/// leftOver counts skipped characters plus a dropped trailing digit: "0A-FF1" gives 0x0A, 0xFF
	/// with leftOver 2.
	/// </summary>
	public static byte[] ParseHex(String str, out int leftOver)
	{
		leftOver = 0;
		String filteredString = "";

		// Strip out just the hex chr
		foreach (char chr in str)
		{
			if (IsHex(chr))
				filteredString = filteredString + chr;
			else
				leftOver = leftOver + 1;
		}

		if ((filteredString.Length % 2) != 0)
		{
			leftOver = leftOver + 1;
			filteredString = filteredString.Substring(0, (filteredString.Length-1));
		}

		int numbytes = (filteredString.Length / 2);
		byte[] bytes = new byte[numbytes];
		int cha = 0;

		for (int i = 0; i < bytes.Length; i++)
		{
			char[] chars = new char[2];
			chars[0] = filteredString[cha];
			chars[1] = filteredString[cha+1];
			String fromChars = new String(chars);

			bytes[i] = HexCodec.ConvertHexToByte( fromChars);
			cha+=2;
		}
		return bytes;
	}

	public static string FormatHex(byte[] bytes)
	{
		String retVal = "";
		for(int i = 0; i < bytes.Length; i++)
		{
			// "X2" gives two uppercase digits per byte, so {10, 255} becomes "0AFF";
			// SerialValidator depends on the uppercase.
			retVal +=  bytes[i].ToString("X2");

		}
		return retVal;
	}

	/// <summary>
	/// An empty string counts as hex.
	/// </summary>
	public static bool IsHexString(String str)
	{
		bool retVal = true;
		foreach (char chr in str)
		{
			if (!IsHex(chr))
			{
				retVal = false;
				break;
			}
		}
		return retVal;
	}

	private static bool IsHex(char chr)
	{
		int intAsciiValue;

		// Set the comparison range
		int offsetA = Convert.ToInt32('A');
		int offset0 = Convert.ToInt32('0');

		// Put the character into known case -- we're using upper
		chr = Char.ToUpper(chr);

		// Get the ascii value
		intAsciiValue = Convert.ToInt32(chr);

		// Return range result
		if (intAsciiValue >= offsetA && intAsciiValue < offsetA + 6) return true;
		else if (intAsciiValue >= offset0 && intAsciiValue < offset0 + 10) return true;
		else return false;
	}

	private static byte ConvertHexToByte(string hex)
	{
		if(hex.Length > 2 || hex.Length <= 0)
			throw new ArgumentException("hex must be 1 or 2 characters in length");

		byte newByte = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber | System.Globalization.NumberStyles.AllowHexSpecifier);

		return newByte;
	}
}
#endregion
#region DataConverter
internal class DataEncoder : IDataConverter
{
	#region IDataConverter Members

	/// <summary>
	/// File.Create replaces any existing file.
	/// </summary>
	public void SaveBytes(string filename, byte[] bytes)
	{
		FileStream FS = File.Create ( filename );
		FS.Write ( bytes, 0, bytes.Length );
		FS.Close();
	}

	public byte[] LoadBytes(string filename)
	{
		FileStream FS = File.OpenRead ( filename );

		byte[] RV = new byte[FS.Length];
		// A single Read into a buffer of the file's length; the length must fit in an int.
		FS.Read ( RV, 0, (int) FS.Length );
		FS.Close();

		return RV;
	}

	/// <summary>
	/// Forwards to the public LoadBytes so both call paths behave alike.
	/// </summary>
	byte[] IDataConverter.LoadBytes(string filename)
	{
		return LoadBytes ( filename );
	}

	public string ToHex(byte[] bytes)
	{
		return HexCodec.FormatHex ( bytes );
	}

	public byte[] FromHex(string hex)
	{
		// Validating first leaves ParseHex only a trailing odd digit to drop, so the count is
		// discarded.
		if ( HexCodec.IsHexString ( hex ) )
		{
			int dummy = 0;
			return HexCodec.ParseHex ( hex, out dummy );
		}
		else
			throw new CryptographicException( "Attempted to decode a non-hexadecimal string." );
	}

	public string ToBase64(byte[] bytes)
	{
		return System.Convert.ToBase64String ( bytes, 0 , bytes.Length );
	}

	public byte[] FromBase64(string base64)
	{
		return System.Convert.FromBase64String ( base64 );
	}

	public string ToAscii(byte[] bytes)
	{
		return Encoding.ASCII.GetString ( bytes );
	}

	public byte[] FromAscii(string str)
	{
		return Encoding.ASCII.GetBytes ( str );
	}
	#endregion

	public DataEncoder()
	{
	}
}
#endregion
#region LicenseChecker

internal class SerialValidator
{
	private string _Serial = "";

	public SerialValidator()
	{
	}

	public void SetSerial(string serial)
	{
		_Serial = serial;
	}

	/// <summary>
	/// Valid means 16 hex characters whose last 8 equal the first 8 hex characters of the MD5 of
	/// the 4 bytes the first 8 encode; the comparison is case-sensitive against uppercase output.
	/// </summary>
	internal bool IsValid()
	{
		if ( _Serial.Length != 16 )
			return false;

		if ( !HexCodec.IsHexString ( _Serial ) )
			return false;

		DataContainer check = new DataContainer();
		check.Hex = _Serial.Substring ( 0, 8 );

		MD5 hasher = new MD5CryptoServiceProvider();
		check.Bytes = hasher.ComputeHash ( check.Bytes );

		if ( check.Hex.Substring ( 0, 8 ) != _Serial.Substring ( 8, 8 ) )
			return false;

		return true;
	}
}
#endregion
#region CertificateReader

internal class CertificateReader
{
	private CspParameters _Container;
	private RSAParameters _PublicKey;

	public CertificateReader()
	{
	}

	// Imports the RSA private key of a PKCS#12 file into a new, persisted key container
	public bool ImportPkcs12(string filename, string password)
	{
		try
		{
			// Exportable lets ExportParameters(true) read private parameters; a certificate
			// without a private key, or any other failure, returns false.
			X509Certificate2 Certificate = new X509Certificate2 ( filename, password, X509KeyStorageFlags.Exportable );
			RSAParameters KeyInfo = ( ( RSA ) Certificate.PrivateKey ).ExportParameters ( true );

			_Container = new CspParameters ( 1 ); // 1 == PROV_RSA_FULL
			// A fresh GUID gives every import its own container, so imports never overwrite each
			// other.
			_Container.KeyContainerName = Guid.NewGuid().ToString();

			// Import first: the container is written when PersistKeyInCsp is set
			RSACryptoServiceProvider Key = new RSACryptoServiceProvider ( _Container );
			Key.ImportParameters ( KeyInfo );
			Key.PersistKeyInCsp = true;

			return true;
		}
		catch ( Exception )
		{
			return false;
		}
	}

	public string GetContainerName()
	{
		return _Container.KeyContainerName;
	}

	public string GetProviderName()
	{
		return _Container.ProviderName;
	}

	public int GetProviderType()
	{
		return _Container.ProviderType;
	}

	// Reads the RSA public key of a certificate
	public void ReadPublicKey(X509Certificate cer)
	{
		// Exports public parameters only; a non-RSA key makes the cast throw.
		_PublicKey = ( ( RSA ) new X509Certificate2 ( cer ).PublicKey.Key ).ExportParameters ( false );
	}

	public byte[] GetModulus()
	{
		return _PublicKey.Modulus;
	}

	public byte[] GetExponent()
	{
		return _PublicKey.Exponent;
	}
}
#endregion
#region Legacy structures

/// <summary>
/// Sequential by default; LPWStr makes each string a pointer to UTF-16 text in native memory, so
/// field order matters.
/// </summary>
internal struct NativeRecord
{
	[ MarshalAs ( UnmanagedType.LPWStr ) ]
	public string FirstText;
	[ MarshalAs ( UnmanagedType.LPWStr ) ]
	public string SecondText;
	public uint FirstFlags;
	public uint SecondFlags;
	public uint ThirdFlags;
	public IntPtr Handle;
	public uint Count;
}

internal struct NativeEntry
{
	public int Code;
	public IntPtr Pointer;
}
#endregion
