/*
 * Encrypts blocks: the constructor expands the key into a 52-word encryption schedule, and
 * TransformBlock2 runs the 8-byte buffer bu through ProcessBlock in place. Two static helpers
 * return a value only when their arguments XOR to a set number.
 */
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
namespace Ciphers
{
	internal sealed class EncryptTransform2 : BlockCipherTransform
	{
		private MelmeTro.core.MySplitLine.ShortCodes keySchedule;

		internal EncryptTransform2(byte[] b, byte[] c, CipherMode e, PaddingMode h) : 
			base(c, 8, 8, e, h)
		{
			keySchedule = new MelmeTro.core.MySplitLine.ShortCodes();
			keySchedule.Values = new ushort[52];
			CipherPrimitives.ExpandEncryptionKey(b, keySchedule.Values);
			bq = true;
			br = true;
		}
		
		protected override void TransformBlock2()
		{
			CipherPrimitives.ProcessBlock(bu, keySchedule.Values);
		}

		[SecuritySafeCritical]
		static EncryptTransform2()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static WindowsIdentity GetCurrentIdentity(char b, char c)
		{
			// Returns null unless b XOR c is 90.
			if ((b ^ c) - 90 == 0)
			{
				return WindowsIdentity.GetCurrent();
			}
			return null;
		}

		[SecuritySafeCritical]
		internal static long GetStreamPosition<T0>(T0 b, int c, int e) where T0 : Stream
		{
			// Unless e XOR c is 48, returns the constant 6 rather than the position.
			if ((e ^ c) - 48 == 0)
			{
				return b.Position;
			}
			return 6L;
		}
	}
}
