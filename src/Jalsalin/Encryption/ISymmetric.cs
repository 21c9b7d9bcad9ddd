using System.Runtime.InteropServices;

namespace Jalsalin.Encryption;

/// <summary>Provides symmetric encryption services.</summary>
[ComVisible(true)]
[Guid("AAF88E95-8A27-4ae6-BA7E-0542A0FC7039")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface ISymmetric
{
	/// <summary>The secret key.</summary>
	[DispId(3)]
	DataContainer Key { [DispId(3)] get; }

	/// <summary>The initialization vector.</summary>
	[DispId(4)]
	DataContainer Vector { [DispId(4)] get; }

	/// <summary>Gets or sets the algorithm.</summary>
	[DispId(5)]
	string Algorithm { [DispId(5)] get; [DispId(5)] set; }

	/// <summary>The key size.</summary>
	[DispId(6)]
	int KeySize { [DispId(6)] get; [DispId(6)] set; }

	/// <summary>Gets the data (either encrypted data or decrypted data).</summary>
	[DispId(7)]
	DataContainer Data { [DispId(7)] get; }

	/// <summary>Encrypts the <see cref="ISymmetric.Data"/> property. Encrypted data will be available in the same property when the method exits.</summary>
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(0)]
	DataContainer Encrypt();

	/// <summary>Hashes the <see cref="ISymmetric.Data" /> property. Resulting hash will be available in the same property when the method exits.</summary>
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(8)]
	DataContainer Hash();

	/// <summary>Decrypts the <see cref="ISymmetric.Data"/> property. Decrypted data will be available in the same property when the method exits.</summary>
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(2)]
	DataContainer Decrypt();

	/// <summary>The serial number to use to access the machine or user key store.</summary>
	[DispId(9)]
	string SerialNumber { [DispId(9)] set; }
}
