/*
 * Reads four byte arrays from the first buffer and a fifth from the second buffer into the
 * KeyContainerBase BigNumber fields in a fixed order, then calls Initialize. A read or conversion
 * failure becomes a TextCodecException with code 280.
 */
using System;

namespace Ciphers
{
	internal sealed class KeyPartsDecoder : KeyContainerBase
	{
		public KeyPartsDecoder(BinaryBuffer b, BinaryBuffer c, string e)
		{
			try
			{
				this.Exponent = new BigNumber(1, b.ReadByteArray());
				this.Modulus = new BigNumber(1, b.ReadByteArray());
				this.P = new BigNumber(1, b.ReadByteArray());
				this.Blinding = new BigNumber(1, b.ReadByteArray());
				this.D = new BigNumber(1, c.ReadByteArray());
			}
			catch (Exception)
			{
				string message = Program.DecryptString(620697889, typeof(ContextHolder), 3, e);
				throw new TextCodecException(280, message);
			}
			this.Initialize(e);
		}

		[System.Security.SecuritySafeCritical]
		static KeyPartsDecoder()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
