/*
 * Computes a 256-bit hash on the Keccak512Hash base with a 136-byte block size, and hosts the
 * guarded helpers the other variants share. RunHashRounds resets a hash only when its two keys XOR
 * to 90, and ConvertCase upper-cases a char only when its keys XOR to 94.
 */
using System;
using System.Security.Cryptography;
namespace Codec
{
    internal sealed class Hash256Variant : Keccak512Hash
    {
        public Hash256Variant()
        {
            HashSizeValue = 256;
            BlockSize = 136;
            try
            {
                RunHashRounds<HashAlgorithm>(this, '\u01B2', '\u01E8');
            }
            catch (Exception)
            {
            }
        }

        public override object Clone()
        {
            Hash256Variant copy = new Hash256Variant();
            this.CopyStateTo(copy);
            return copy;
        }

        static Hash256Variant()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal static char ConvertCase(char value, char key1, int key2)
        {
            if (((key1 ^ key2) - 94) == 0)
            {
                return char.ToUpper(value);
            }
            return value;
        }

        internal static void RunHashRounds<T0>(T0 hash, char key1, char key2) where T0 : HashAlgorithm
        {
            if (((key1 ^ key2) - 90) == 0)
            {
                hash.Initialize();
            }
        }
    }
}
