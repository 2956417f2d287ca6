/*
 * Loads a key from a sequential binary layout and adds small helpers that act only when two of
 * their arguments XOR to a fixed value.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Ciphers
{
	internal sealed class CryptoHelper : RsaCodecBase
	{
		[SecuritySafeCritical]
		static CryptoHelper()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public CryptoHelper(byte[] b, string c)
		{
			string text = null;
			BinaryBuffer buffer = null;
			try
			{
				buffer = new BinaryBuffer(b);
				// The two leading 32-bit values are read only to move past them to the name.
				buffer.ReadInt32();
				buffer.ReadInt32();
				text = RsaCodecBase.DecodeText(buffer.ReadEncodedString());
			}
			catch (Exception)
			{
				throw new TextCodecException(280, Program.DecryptString(620697890, typeof(DateTimeValue), 0, null));
			}
			Record = RsaCodecBase.ParseKeyRecord(text);
			try
			{
				// The private value follows the name and is read as a positive number.
				base.Exponent = new BigNumber(1, buffer.ReadBitArray());
			}
			catch (Exception)
			{
				throw new TextCodecException(280, Program.DecryptString(620697894, typeof(ႣႳႭ), 4, null));
			}
			LoadKey(c);
		}

		[SecuritySafeCritical]
		internal static void FillRandomBytes<T0>(T0 b, byte[] c, int e, char h) where T0 : RandomNumberGenerator
		{
			// c is filled with non-zero random bytes only when h XOR e is 60; otherwise it is left
			// untouched.
			if ((h ^ e) == 60)
			{
				b.GetNonZeroBytes(c);
			}
		}

		[SecuritySafeCritical]
		internal static int GetKeySize<T0>(T0 b, short c, char e) where T0 : AsymmetricAlgorithm
		{
			if ((c ^ e) == 10)
			{
				return b.KeySize;
			}
			return 7;
		}

		[SecuritySafeCritical]
		internal static int FindLastIndex<T0, T1>(T1 b, T0 c, int e, char h) where T0 : class where T1 : class
		{
			if ((e ^ h) == 50)
			{
				return (b as string).LastIndexOf(c as string);
			}
			return 11;
		}

		[SecuritySafeCritical]
		internal static void ConfigureFileDialog<T0, T1>(T1 b, T0 c, short e, int h) where T0 : class where T1 : FileDialog
		{
			// The XOR minus 120 picks the property. With e=120 and h=0 the result is 0, which sets
			// FileName. With e=121 and h=0 it is 1, which sets Filter. Any other result changes
			// nothing.
			switch ((e ^ h) - 120)
			{
			case 0:
				b.FileName = c as string;
				break;
			case 1:
				b.Filter = c as string;
				break;
			}
		}
	}
}
