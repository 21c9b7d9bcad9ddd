/*
 * Holds one byte array and converts it to and from ASCII, Base64 and hex text or files through a
 * DataEncoder, so the crypto classes work on bytes while callers use text.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Jalsalin.Encryption
{
	[ComVisible(true)]
	[ProgId("Jalsalin.Encryption.DataContainer"),
	Guid("AAF88E95-8A27-4ae6-BA7E-0542A0FC7050"),
	ClassInterface(ClassInterfaceType.None)]
	public class DataContainer : IDataContainer
	{
		/// <summary>
		/// Null until set; Length reports 0 for null, the "no data" test of the crypto classes.
		/// </summary>
		private byte[] _Bytes;
		private DataEncoder _Converter = new DataEncoder();

		public DataContainer()
		{
		}

		public int Length
		{
			get
			{
				if ( _Bytes == null )
					return 0;
				else
					return _Bytes.Length;
			}
		}

		public byte[] Bytes
		{
			get
			{
				return _Bytes;
			}
			set
			{
				_Bytes = value;
			}
		}

		/// <summary>
		/// Encoding.ASCII turns characters above 127 into '?', so only Base64 or Hex round-trip
		/// arbitrary bytes.
		/// </summary>
		public string Ascii
		{
			get
			{
				return _Converter.ToAscii( _Bytes );
			}
			set
			{
				_Bytes = _Converter.FromAscii( value );
			}
		}

		public string Base64
		{
			get
			{
				return _Converter.ToBase64( _Bytes );
			}
			set
			{
				_Bytes = _Converter.FromBase64( value );
			}
		}

		public string Hex
		{
			get
			{
				return _Converter.ToHex( _Bytes );
			}
			set
			{
				_Bytes = _Converter.FromHex( value );
			}
		}

		public bool Save(string filename)
		{
			try
			{
				_Converter.SaveBytes ( filename, _Bytes );
				return true;
			}
			catch ( Exception )
			{
				return false;
			}
		}

		/// <summary>
		/// Any I/O error returns false and leaves _Bytes unchanged.
		/// </summary>
		public bool Load(string filename)
		{
			try
			{
				_Bytes = _Converter.LoadBytes ( filename );

				return true;
			}
			catch ( Exception )
			{
				return false;
			}
		}
	}
}
