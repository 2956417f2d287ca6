/*
 * Computes an HMAC using a 64-byte block. NormalizeKey must run first: it hashes keys longer than
 * 64 bytes and zero-pads the result to exactly 64 bytes. ComputeHmac then hashes the inner-padded
 * key followed by the message, and hashes the outer-padded key followed by that inner digest.
 */
using System;
using System.Security.Cryptography;

namespace rfo230H
{
    internal sealed class HmacHelper
    {
        /// <summary>
        /// The key must hold at least 64 bytes, as NormalizeKey returns. A shorter key throws
        /// IndexOutOfRangeException in the first loop.
        /// </summary>
        internal static byte[] ComputeHmac(HashAlgorithm hash, byte[] key, byte[] message)
        {
            byte[] array = new byte[64];
            int num = 0;
            while (num < 64)
            {
                array[num] = (byte)(key[num] ^ 0x36);
                num = checked(num + 1);
            }
            byte[] array2 = new byte[64];
            num = 0;
            while (num < 64)
            {
                array2[num] = (byte)(key[num] ^ 0x5C);
                num = checked(num + 1);
            }
            byte[] array3 = new byte[checked(64 + message.Length)];
            xAL.E(array, 0, array3, 0, 64);
            xAL.E(message, 0, array3, 64, message.Length);
            byte[] sourceArray = hash.ComputeHash(array3);
            // The buffer is sized from the inner digest length, which depends on the hash. For
            // example, SHA-256 gives 32 bytes, so this buffer is 96 bytes.
            byte[] array4 = new byte[checked(64 + sourceArray.Length)];
            xAL.E(array2, 0, array4, 0, 64);
            xAL.E(sourceArray, 0, array4, 64, sourceArray.Length);
            return hash.ComputeHash(array4);
        }

        internal static byte[] NormalizeKey(HashAlgorithm hash, byte[] key)
        {
            // A 100-byte key is replaced by its digest. A key of exactly 64 bytes is kept
            // unchanged, and a shorter key is padded with trailing zeros.
            if (key.Length > 64)
            {
                key = hash.ComputeHash(key);
            }
            byte[] array = new byte[64];
            xAL.E(key, 0, array, 0, Math.Min(64, key.Length));
            return array;
        }
    }
}
