/*
 * Reads a binary key blob. Two leading 32-bit values are skipped, then five bit arrays fill
 * Exponent, P, Modulus, Blinding and D in that order before Initialize runs. Read failures become
 * a TextCodecException with code 280.
 */
using System;

namespace Ciphers
{
	internal sealed class PublicKeyDecoder : KeyContainerBase
	{
		internal static char[] Delimiters;

		public PublicKeyDecoder(byte[] b, string c)
		{
			BinaryBuffer buffer = new BinaryBuffer(b);
			try
			{
				buffer.ReadInt32();
				buffer.ReadInt32();
				this.Exponent = new BigNumber(1, buffer.ReadBitArray());
				this.P = new BigNumber(1, buffer.ReadBitArray());
				this.Modulus = new BigNumber(1, buffer.ReadBitArray());
				this.Blinding = new BigNumber(1, buffer.ReadBitArray());
				this.D = new BigNumber(1, buffer.ReadBitArray());
			}
			catch (Exception)
			{
				string message = Program.DecryptString(620697891, typeof(Matcher), 1, c);
				throw new TextCodecException(280, message);
			}
			this.Initialize(c);
		}
	}
}
