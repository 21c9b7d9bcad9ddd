using System.Runtime.InteropServices;

interface IDataConverter
{
	[DispId(0)]
	void SaveBytes(string A_0, byte[] A_1);

	[DispId(1)]
	byte[] LoadBytes(string A_0);

	[DispId(2)]
	string ToText(byte[] A_0);

	[DispId(3)]
	byte[] ToBytes(string A_0);

	[DispId(4)]
	string ToEncodedText(byte[] A_0);

	[DispId(5)]
	byte[] ReadBytes(string A_0);

	[DispId(6)]
	string ToDecodedText(byte[] A_0);
}

/// <summary>
/// Default sequential layout packs these fields into 20 bytes (1+1+2, then four 4-byte uints) with
/// no padding, so reordering them shifts every offset.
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
