using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Jalsalin.Encryption;

/// <summary>Provides asymmetric encryption services.</summary>
[ComVisible(true)]
[Guid("AAF88E95-8A27-4ae6-BA7E-0542A0FC7042")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAsymmetric
{
	/// <summary>The public key.</summary>
	[DispId(0)]
	string PublicKey { [DispId(0)] get; [DispId(0)] set; }

	/// <summary>The private key.</summary>
	[DispId(1)]
	string PrivateKey { [DispId(1)] get; [DispId(1)] set; }

	/// <summary>The key size.</summary>
	[DispId(2)]
	int KeySize { [DispId(2)] get; [DispId(2)] set; }

	/// <summary>Gets or sets the algorithm.</summary>
	[DispId(3)]
	string Algorithm { [DispId(3)] get; [DispId(3)] set; }

	/// <summary>The serial number.</summary>
	[DispId(4)]
	string SerialNumber { [DispId(4)] set; }

	/// <summary>Gets the data (either a signature, or encrypted data, or decrypted data).</summary>
	[DispId(5)]
	DataContainer Data { [DispId(5)] get; }

	/// <summary>Performs asymmetric encryption on the <see cref="IAsymmetric.Data"/> property. The encrypted data will be available in the same property when the method returns.
	///The <see cref="IAsymmetric.PublicKey"/> or <see cref="IAsymmetric.PrivateKey"/> will be used.</summary>
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(6)]
	DataContainer Encrypt();

	/// <summary>Decrypts the <see cref="IAsymmetric.Data"/> property. The decrypted data will be available in the same property.</summary>
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(7)]
	DataContainer Decrypt();

	/// <summary>Signs the data in the <see cref="IAsymmetric.Data"/> property.
	///When the method returns, the property will contain the signature.
	///Data in the <see cref="IAsymmetric.PrivateKey"/> property will be used.</summary>
	/// <param name="hashName">The hash to use. </param>
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(8)]
	DataContainer Sign([In][MarshalAs(UnmanagedType.BStr)] string hashName);

	/// <summary>Verifies that the data in the <see cref="IAsymmetric.Data"/> property has the signature contained in the <paramref name="signature"/> parameter.
	///Data in the <see cref="IAsymmetric.PublicKey"/> property will be used.</summary>
	/// <param name="signature">The signature.</param>
	/// <param name="hashName">The hash to use.</param>
	[DispId(9)]
	bool VerifySignature([In][MarshalAs(UnmanagedType.Interface)] DataContainer signature, [In][MarshalAs(UnmanagedType.BStr)] string hashName);

	/// <summary>Loads a *.cer certificate that was saved with a
	///call to <see cref="X509Certificate2.Export(X509ContentType)" />, or exported via the
	///system certificate manager (certmgr.msc).</summary>
	/// <param name="filename">The file from which to load.</param>
	[DispId(10)]
	bool LoadCer([In][MarshalAs(UnmanagedType.BStr)] string filename);

	/// <summary>Loads a *.pfx certificate with a private key that was saved with a
	///call to <see cref="X509Certificate2.Export(X509ContentType, string)"/>, or exported via the
	///system certificate manager (certmgr.msc).</summary>
	/// <param name="filename">The file from which to load.</param>
	/// <param name="password">The password.</param>
	[DispId(11)]
	bool LoadPkcs12([In][MarshalAs(UnmanagedType.BStr)] string filename, [In][MarshalAs(UnmanagedType.BStr)] string password);

	/// <summary>Loads a private key from a machine or user store.
	///If <paramref name="useMachineStore"/> is false, the user key store is used; otherwise, the machine key store is used.</summary>
	/// <param name="name">The name of the store.</param>
	/// <param name="useMachineStore">true to use the machine store; otherwise <see langword="false" />.</param>
	[DispId(12)]
	bool LoadCsp([In][MarshalAs(UnmanagedType.BStr)] string name, [In] bool useMachineStore);

	/// <summary>Clears the certificate (and the key, if any).</summary>
	[DispId(13)]
	void Clear();

	/// <summary>Saves the current key pair into a machine or user store.</summary>
	/// <param name="name">The name of the store.</param>
	/// <param name="useMachineStore">If <see langword="true" />, machine store is used, otherwise user store is used.</param>
	[DispId(14)]
	void SaveInCsp([In][MarshalAs(UnmanagedType.BStr)] string name, [In] bool useMachineStore);
}
