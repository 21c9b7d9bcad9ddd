using System.Runtime.InteropServices;

namespace Jalsalin.Encryption;

/// <summary>A simple data container.</summary>
[ComVisible(true)]
[Guid("AAF88E95-8A27-4ae6-BA7E-0542A0FC7051")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IDataContainer
{
	/// <summary>Gets the length, in bytes, of the underlying byte array.</summary>
	[DispId(0)]
	int Length { [DispId(0)] get; }

	/// <summary>The underlying byte array.</summary>
	[DispId(1)]
	byte[] Bytes { [DispId(1)] get; [DispId(1)] set; }

	/// <summary>The underlying byte array as ASCII text.</summary>
	[DispId(2)]
	string Ascii { [DispId(2)] get; [DispId(2)] set; }

	/// <summary>The underlying byte array as <see cref="System.Convert.ToBase64String(byte[])"/>.</summary>
	[DispId(3)]
	string Base64 { [DispId(3)] get; [DispId(3)] set; }

	/// <summary>The underlying byte array as hex.</summary>
	[DispId(4)]
	string Hex { [DispId(4)] get; [DispId(4)] set; }

	/// <summary>Saves the underlying byte array to the specified filename.</summary>
	[DispId(5)]
	bool Save([In][MarshalAs(UnmanagedType.BStr)] string filename);

	/// <summary>Sets the underlying byte array with the contents of the specified filename.</summary>
	[DispId(6)]
	bool Load([In][MarshalAs(UnmanagedType.BStr)] string filename);
}
