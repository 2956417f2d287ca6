/*
 * Derives key bytes from a password and salt with a PBKDF2-style loop over a keyed hash. DeriveKey
 * builds the keyed hash from the stored name through RandomSource.I and passes the stored settings
 * to DeriveBytes. DeriveBytes splits the output into blocks of the keyed hash's size, and
 * ComputeBlock fills each block by chaining the keyed hash and XOR-ing every round into an
 * accumulator. The joined blocks are cut to the requested length, and the setters must run before
 * DeriveKey.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
    internal sealed class Pbkdf2KeyDerivation
    {
        private String hashName = "HMACSHA1";
        private Byte[] password = new Byte[0];
        private Byte[] salt = new Byte[0];
        /// <summary>
        /// Rounds per block; if left at 0, every block stays all zero.
        /// </summary>
        private Int32 iterationCount;
        /// <summary>
        /// Requested length in bits. DeriveBytes divides by 8, so 100 gives 12 bytes.
        /// </summary>
        private Int32 keySize;
        /// <summary>
        /// Last derived key. DeriveBytes returns this field itself, and the next call replaces it.
        /// </summary>
        private Byte[] derivedKey;
        private static Byte[] EmptyArray = new Byte[0];

        public String GetHashName()
        {
            String result = hashName;
            return result;
        }

        public void SetHashName(String value)
        {
            hashName = value;
        }

        public Byte[] GetPassword()
        {
            Byte[] result = password;
            return result;
        }

        public void SetPassword(Byte[] value)
        {
            password = value;
        }

        public Byte[] GetSalt()
        {
            Byte[] result = salt;
            return result;
        }

        public void SetSalt(Byte[] value)
        {
            salt = value;
        }

        public Int32 GetIterationCount()
        {
            Int32 result = iterationCount;
            return result;
        }

        public void SetIterationCount(Int32 value)
        {
            iterationCount = value;
        }

        public Int32 GetKeySize()
        {
            Int32 result = keySize;
            return result;
        }

        public void SetKeySize(Int32 value)
        {
            keySize = value;
        }

        public Byte[] DeriveKey()
        {
            Byte[] key = this.DeriveBytes(RandomSource.I(this.GetHashName()), this.GetPassword(), this.GetSalt(), GetIterationCount(), this.GetKeySize());
            return key;
        }

        /// <summary>
        /// Example: keyBits 256 with a 20-byte block gives 32 key bytes, a BlockCount of 2 and a
        /// 40-byte buffer, of which the first 32 bytes are copied out. A null password or salt is
        /// treated as empty.
        /// </summary>
        public Byte[] DeriveBytes(KeyedHashAlgorithm prf, Byte[] passwordBytes, Byte[] saltBytes, Int32 iterations, Int32 keyBits)
        {
            keyBits = keyBits / 8;
            Int32 blockLength = RandomSource.O(prf) / 8;
            derivedKey = new Byte[keyBits];
            // The limit is 2^32 - 1 blocks, because the block number is written in 4 bytes. The
            // product is computed as a double, so it cannot overflow Int32.
            Boolean valid = !(keyBits > (Math.Pow(2, 32) - 1) * blockLength);

            if (!valid)
            {
                throw new PgpException(200, "derived key too long");
            }

            valid = !(passwordBytes == null);

            if (!valid)
            {
                passwordBytes = EmptyArray;
            }

            valid = !(saltBytes == null);

            if (!valid)
            {
                saltBytes = EmptyArray;
            }

            Int32 blockCount = this.BlockCount(keyBits, blockLength);
            Byte[] buffer = new Byte[blockCount * blockLength];
            Int32 offset = 0;

            for (Int32 block = 0; block < blockCount; block++)
            {
                ComputeBlock(prf, passwordBytes, saltBytes, iterations, block, buffer, offset);
                offset += blockLength;
            }

            DictionaryHelper.D(buffer, 0, derivedKey, 0, keyBits);
            Byte[] result = derivedKey;
            return result;
        }

        private static void ComputeBlock(KeyedHashAlgorithm prf, Byte[] passwordBytes, Byte[] saltBytes, Int32 iterations, Int32 blockIndex, Byte[] output, Int32 outputOffset)
        {
            // The counter written after the salt starts at 1, so loop index 0 becomes block number
            // 1, stored big-endian in the last 4 bytes.
            blockIndex++;
            Byte[] block = new Byte[saltBytes.Length + 4];
            DictionaryHelper.D(saltBytes, 0, block, 0, saltBytes.Length);
            block[saltBytes.Length] = (Byte) ((blockIndex & 0xff000000L) >> 24);
            block[saltBytes.Length + 1] = (Byte) ((blockIndex & 0x00ff0000) >> 16);
            block[saltBytes.Length + 2] = (Byte) ((blockIndex & 0x0000ff00) >> 8);
            block[saltBytes.Length + 3] = (Byte) (blockIndex & 0x000000ff);
            Byte[] accumulator = new Byte[RandomSource.O(prf) / 8];

            // Each round starts from prf.Initialize. The first round hashes salt plus counter,
            // each later round hashes the previous round's output because block is replaced, and
            // every output is XOR-ed into accumulator.
            for (Int32 iteration = 0; iteration < iterations; iteration++)
            {
                prf.Initialize();
                RandomSource.I(prf, passwordBytes);
                prf.TransformFinalBlock(block, 0, block.Length);
                block = RandomSource.A(prf);
                XorInto(accumulator, block);
            }

            DictionaryHelper.D(accumulator, 0, output, outputOffset, accumulator.Length);
        }

        /// <summary>
        /// Walks target's length, so source must be at least as long as target.
        /// </summary>
        private static void XorInto(Byte[] target, Byte[] source)
        {
            for (Int32 index = 0; index < target.Length; index++)
            {
                target[index] ^= source[index];
            }
        }

        private Int32 BlockCount(Int32 length, Int32 blockLength)
        {
            // Ceiling division: 32 bytes over 20-byte blocks gives 1 + 1 = 2, and 40 bytes gives
            // exactly 2.
            Int32 count = length / blockLength + (length % blockLength > 0 ? 1 : 0);
            return count;
        }
    }
}
