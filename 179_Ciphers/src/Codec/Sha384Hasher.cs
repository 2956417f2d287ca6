/*
 * Computes a 384-bit digest on Sha512Hasher's block machinery, changing only the starting state
 * and the output length.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace Codec
{
	internal sealed class Sha384Hasher : Sha512Hasher
	{
		public Sha384Hasher()
		{
			// Set after the base constructor has stored 512, so HashFinal emits 384 / 8 = 48
			// bytes, taken from the first six state words.
			this.HashSizeValue = 384;
		}

		public override object Clone()
		{
			Sha384Hasher copy = new Sha384Hasher();
			base.CopyTo(copy);
			return copy;
		}

		public override void Initialize()
		{
			base.Initialize();
			this.HashState[0] = 14680500436340154072UL;
			this.HashState[1] = 7105036623409894663UL;
			this.HashState[2] = 10473403895298186519UL;
			this.HashState[3] = 1526699215303891257UL;
			this.HashState[4] = 7436329637833083697UL;
			this.HashState[5] = 10282925794625328401UL;
			this.HashState[6] = 15784041429090275239UL;
			this.HashState[7] = 5167115440072839076UL;
		}

		internal static string CertificateField(IntPtr b, short c, short e)
		{
			object result;
			// The selector is e XOR c minus 19: for example, e ^ c = 20 gives case 1 and returns
			// the issuer.
			switch (((int)e ^ (int)c) - 19)
			{
			case 0:
				result = CertLib.GetEffectiveDate(b);
				break;
			case 1:
				result = CertLib.GetIssuer(b);
				break;
			default:
				result = null;
				break;
			}
			return (string)result;
		}
	}
}
