/*
 * Checks that the Ascii, Hex and Base64 views of a data container read and write one shared byte
 * array, and that Save and Load round-trip arbitrary bytes through a file.
 */
using System.IO;
using System.Security.Cryptography;
using Jalsalin.Encryption;
using Xunit;

public class DataContainerTests
{
	[Fact]
	public void TextFormsReadBackTheSameBytes()
	{
		DataContainer Data = new DataContainer();
		Data.Ascii = "Hi!";
		Assert.Equal( "486921", Data.Hex );
		Assert.Equal( "SGkh", Data.Base64 );

		Data.Hex = "414243";
		Assert.Equal( "ABC", Data.Ascii );
		Data.Base64 = "SGkh";
		Assert.Equal( "Hi!", Data.Ascii );

		// A character outside 0-9 and A-F makes the hex setter throw.
		Assert.Throws<CryptographicException>( () => Data.Hex = "41G2" );
	}

	[Fact]
	public void SaveThenLoadGivesTheSameBytes()
	{
		string Filename = Path.GetTempFileName();
		DataContainer Data = new DataContainer();
		Data.Bytes = new byte[] { 0, 1, 2, 255 };
		Assert.True( Data.Save( Filename ) );

		DataContainer Loaded = new DataContainer();
		Assert.True( Loaded.Load( Filename ) );
		Assert.Equal( Data.Bytes, Loaded.Bytes );

		File.Delete( Filename );
		// Load reports a missing file by returning false instead of throwing.
		Assert.False( Loaded.Load( Filename ) );
	}
}
