/*
 * Declares a dispatch-numbered interface for converting byte arrays to and from files, Base64, hex
 * and ASCII, plus a plain header struct.
 */
using System.Runtime.InteropServices;

interface IDataConverter
{
	[DispId(0)]
	void SaveBytes(string filename, byte[] bytes);

	[DispId(1)]
	byte[] LoadBytes(string filename);

	[DispId(2)]
	string ToBase64(byte[] bytes);

	[DispId(3)]
	byte[] FromBase64(string base64);

	[DispId(4)]
	string ToHex(byte[] bytes);

	[DispId(5)]
	byte[] FromHex(string hex);

	[DispId(6)]
	string ToAscii(byte[] bytes);
}

/// <summary>
/// Sequential fields fill 20 bytes without padding: two bytes, a short at offset 2, then four uints
/// from offset 4.
/// </summary>
struct FileHeader
{
	public byte Version;

	public byte Flags;

	public short Reserved;

	public uint Offset;

	public uint Length;

	public uint Checksum;

	public uint Size;
}
