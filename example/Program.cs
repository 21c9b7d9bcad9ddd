using System;
using Jalsalin.Encryption;

class Program
{
	// Encrypts the text (first argument) under the key (second argument), then decrypts it back
	static void Main(string[] args)
	{
		Symmetric Cipher = new Symmetric();
		Cipher.Algorithm = "Rijndael";
		Cipher.Key.Ascii = args[1];
		Cipher.Data.Ascii = args[0];

		DataContainer Encrypted = Cipher.Encrypt();
		Console.WriteLine( Encrypted.Hex );

		Cipher.Data.Bytes = Encrypted.Bytes;
		Console.WriteLine( Cipher.Decrypt().Ascii );
	}
}
