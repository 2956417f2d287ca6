/*
 * Computes an HMAC-style keyed hash with a fixed 64-byte block: PrepareKey turns any key into
 * exactly 64 bytes, and ComputeHmac hashes the inner-padded key with the message, then hashes the
 * outer-padded key with that inner digest.
 */
using System;
using System.Security.Cryptography;

namespace renreVex {
	internal sealed class HmacCalculator
	{
		internal static byte[] ComputeHmac(HashAlgorithm hashAlgorithm, byte[] paddedKey, byte[] message)
		{
			// paddedKey must hold at least 64 bytes, as PrepareKey returns; a shorter array throws
			// IndexOutOfRangeException.
			byte[] array = new byte[64];
			int i = 0;
			while (i < 64)
			{
				array[i] = (byte)(paddedKey[i] ^ 54);
				i++;
			}
			byte[] array2 = new byte[64];
			i = 0;
			while (i < 64)
			{
				array2[i] = (byte)(paddedKey[i] ^ 92);
				i++;
			}
			byte[] array3 = new byte[64 + message.Length];
			plV.v(array, 0, array3, 0, 64);
			plV.v(message, 0, array3, 64, message.Length);
			// Inner digest over the 64 pad bytes followed by the message; an empty message hashes
			// only the pad.
			byte[] array4 = hashAlgorithm.ComputeHash(array3);
			byte[] array5 = new byte[64 + array4.Length];
			plV.v(array2, 0, array5, 0, 64);
			plV.v(array4, 0, array5, 64, array4.Length);
			return hashAlgorithm.ComputeHash(array5);
		}

		internal static byte[] PrepareKey(HashAlgorithm hashAlgorithm, byte[] key)
		{
			// Keys longer than the block are replaced by their digest, so a 100-byte key becomes
			// 32 bytes under SHA-256.
			if (key.Length > 64)
			{
				key = hashAlgorithm.ComputeHash(key);
			}
			// New arrays start zero-filled, so a 20-byte key ends up followed by 44 zero bytes.
			byte[] array = new byte[64];
			plV.v(key, 0, array, 0, Math.Min(64, key.Length));
			return array;
		}
	}
}
