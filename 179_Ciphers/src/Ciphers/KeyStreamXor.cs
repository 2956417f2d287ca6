/*
 * XORs data in place with a mask of equal length drawn from an Rc4Generator. Because XOR is its
 * own inverse, applying the same mask again restores the original bytes.
 */
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class KeyStreamXor : SymmetricCipher2
	{
		internal static void XorWithKeyStream(byte[] data, Rc4Generator keyStream)
		{
			byte[] mask = new byte[data.Length];
			EntryProcessor.FillRandom<RandomNumberGenerator>(keyStream, mask, 'ˏ', 709);
			// Each byte is XORed with the mask byte at the same index, e.g. 0x5A ^ 0x0F = 0x55.
			for (int index = 0; index < data.Length; index++)
			{
				data[index] ^= mask[index];
			}
		}

		internal static void ApplyKeyStream(byte[] data, Rc4Generator keyStream)
		{
			XorWithKeyStream(data, keyStream);
		}

		public KeyStreamXor()
		{
		}

		[SecuritySafeCritical]
		static KeyStreamXor()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static bool FileExists<T0>(T0 path, int marker, int flags) where T0 : class
		{
			return File.Exists((string)(object)path);
		}
	}
}
