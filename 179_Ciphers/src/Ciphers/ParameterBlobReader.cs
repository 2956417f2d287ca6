/*
 * Fills Exponent, Modulus, P and Blinding from four consecutive byte arrays read from one buffer
 * and leaves D untouched, then calls Initialize. Failures while reading are rethrown as a
 * TextCodecException with code 280.
 */
using System;

namespace Ciphers
{
	internal sealed class ParameterBlobReader : KeyContainerBase
	{
		public ParameterBlobReader(BinaryBuffer b, string c)
		{
			try
			{
				this.Exponent = new BigNumber(1, b.ReadByteArray());
				this.Modulus = new BigNumber(1, b.ReadByteArray());
				this.P = new BigNumber(1, b.ReadByteArray());
				this.Blinding = new BigNumber(1, b.ReadByteArray());
			}
			catch (Exception)
			{
				string text = Program.DecryptString(620697894, typeof(Gf2Math), 4, c);
				throw new TextCodecException(280, text);
			}
			this.Initialize(c);
		}

		[System.Security.SecuritySafeCritical]
		static ParameterBlobReader()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static int ReadBlock<T0>(T0 b, char[] c, int e, int h, char i, int p) where T0 : System.IO.TextReader
		{
			// TextReader.Read is called only when p XOR i equals 100; otherwise 13 is returned and
			// nothing is read.
			if (((p ^ i) - 100) == 0)
			{
				return b.Read(c, e, h);
			}
			return 13;
		}
	}
}
