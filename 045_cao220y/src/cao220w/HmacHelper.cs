/*
 * Computes an HMAC over a message using a caller-supplied hash algorithm and a fixed 64-byte
 * block. PrepareKey must run first: it hashes keys longer than 64 bytes and zero-pads the result
 * to exactly 64 bytes. ComputeHmac then reads all 64 prepared key bytes.
 */
using System;
using System.Security.Cryptography;

namespace cao220w {
    internal sealed class HmacHelper {
        private const int BlockSize = 64;

        internal static byte[] ComputeHmac(HashAlgorithm hashAlgorithm, byte[] key, byte[] text) {
            var paddedKeyInner = new byte[BlockSize];
            int i;
            for (i = 0; i < BlockSize; i++) {
                // A key shorter than 64 bytes makes this indexing throw IndexOutOfRangeException.
                paddedKeyInner[i] = (byte)(key[i] ^ 0x36);
            }
            var paddedKeyOuter = new byte[BlockSize];
            for (i = 0; i < BlockSize; i++) {
                paddedKeyOuter[i] = (byte)(key[i] ^ 0x5C);
            }
            byte[] concatInner = new byte[BlockSize + text.Length];
            gZY.K(paddedKeyInner, 0, concatInner, 0, BlockSize);
            gZY.K(text, 0, concatInner, BlockSize, text.Length);
            // The inner digest covers the inner pad followed by the message, and the outer hash
            // covers the outer pad followed by this digest.
            byte[] hashInner = hashAlgorithm.ComputeHash(concatInner);
            byte[] concatOuter = new byte[BlockSize + hashInner.Length];
            gZY.K(paddedKeyOuter, 0, concatOuter, 0, BlockSize);
            gZY.K(hashInner, 0, concatOuter, BlockSize, hashInner.Length);
            byte[] hashOuter = hashAlgorithm.ComputeHash(concatOuter);
            return hashOuter;
        }

        internal static byte[] PrepareKey(HashAlgorithm hashAlgorithm, byte[] key) {
            // A 100-byte key is replaced by its digest, for example 32 bytes with SHA-256, and the
            // remaining 32 bytes stay zero.
            if (key.Length > BlockSize) {
                key = hashAlgorithm.ComputeHash(key);
            }
            byte[] tmp = new byte[BlockSize];
            gZY.K(key, 0, tmp, 0, Math.Min(BlockSize, key.Length));
            return tmp;
        }
    }
}
