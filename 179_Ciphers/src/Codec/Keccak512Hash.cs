/*
 * Computes a 512-bit Keccak digest as a .NET HashAlgorithm, using a 5×5 state of 64-bit lanes and
 * a rate of 72 bytes. HashCore gathers input into 72-byte blocks: each full block goes through
 * Absorb, which XORs it into the first nine lanes and runs the 24-round Permute, and a partial
 * tail waits in PendingBlock. HashFinal pads that tail with Pad, absorbs it, and reads the first
 * 64 bytes of the state out as the digest. State and PendingBlock must be allocated by Initialize
 * before any data is hashed.
 */
using System;
using System.Security.Cryptography;

namespace Codec
{
    internal class Keccak512Hash : HashAlgorithm
    {
        /// <summary>
        /// The 24 per-round constants; Round XORs one of them into lane [0][0] as its last step.
        /// </summary>
        public static ulong[] RoundConstants;

        /// <summary>
        /// Rotation amount for each lane, indexed [x][y] in the same way as State.
        /// </summary>
        public static ulong[][] RotationOffsets;

        /// <summary>
        /// The rate in bytes. At 72 it covers nine lanes, which is BlockSize / 8 in Absorb and
        /// HashFinal.
        /// </summary>
        protected int BlockSize;

        /// <summary>
        /// Chooses the first padding byte in Pad: 2 writes 6, and any other value writes 1.
        /// </summary>
        protected int PaddingVariant;

        /// <summary>
        /// Lanes indexed State[x][y]; lane number x + 5y sets the order in which input and output
        /// bytes map to it.
        /// </summary>
        protected ulong[][] State = null;

        /// <summary>
        /// Holds fewer than BlockSize bytes that HashCore has not yet absorbed.
        /// </summary>
        protected byte[] PendingBlock = null;

        protected int BufferedCount = 0;

        public Keccak512Hash()
        {
            HashSizeValue = 512;
            BlockSize = 72;
            PaddingVariant = 1;
            try
            {
                Hash256Variant.RunHashRounds<HashAlgorithm>(this, '\u0320', '\u037A');
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The target must already have its State and PendingBlock allocated, because this copies
        /// into them and does not create them.
        /// </summary>
        protected void CopyStateTo(Keccak512Hash target)
        {
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    target.State[i][j] = State[i][j];
                }
            }
            SystemUtils.CopyArray(PendingBlock, 0, target.PendingBlock, 0, PendingBlock.Length);
            target.BufferedCount = BufferedCount;
            target.BlockSize = BlockSize;
            target.HashSizeValue = HashSizeValue;
            target.PaddingVariant = PaddingVariant;
        }

        public virtual object Clone()
        {
            Keccak512Hash copy = new Keccak512Hash();
            CopyStateTo(copy);
            return copy;
        }

        /// <summary>
        /// A single read is enough: the 64 output bytes fit inside the 72-byte rate, so no further
        /// permutation is needed.
        /// </summary>
        protected override byte[] HashFinal()
        {
            byte[] array = Pad(PendingBlock, BufferedCount);
            Absorb(array, BlockSize);
            HashValue = new byte[HashSizeValue / 8];
            int index = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    // Only the nine rate lanes, numbers 0 to 8, are read. The byte limit stops
                    // output after eight lanes: (0,0) through (4,0), then (0,1), (1,1) and (2,1).
                    if (j + 5 * i >= BlockSize / 8)
                    {
                        continue;
                    }
                    ulong num = State[j][i];
                    for (int k = 0; k < 8 && index < HashSizeValue / 8; k++)
                    {
                        // Each lane is emitted low byte first, matching ReadLane.
                        HashValue[index] = (byte)num;
                        index++;
                        num >>= 8;
                    }
                }
            }
            return HashValue;
        }

        protected override void HashCore(byte[] data, int offset, int count)
        {
            if (data == null)
            {
                throw new ArgumentNullException(StringResolver.Decode(3, typeof(ArgumentTag), 2007795607, null));
            }
            // Input that does not complete the pending block is only appended. For example, with
            // 70 bytes buffered, a 1-byte write is stored because 1 < 72 - 70.
            if (count < BlockSize - BufferedCount)
            {
                SystemUtils.CopyArray(data, offset, PendingBlock, BufferedCount, count);
                BufferedCount += count;
                return;
            }
            int num;
            // Tops the buffer up to a full block and absorbs it before the new data is handled.
            // num counts the bytes taken from data for this.
            if (BufferedCount > 0)
            {
                num = BlockSize - BufferedCount;
                SystemUtils.CopyArray(data, offset, PendingBlock, BufferedCount, num);
                Absorb(PendingBlock, BlockSize);
            }
            else
            {
                num = 0;
            }
            if (count - num < BlockSize)
            {
                // After topping up, the rest is shorter than a block, so it becomes the new
                // buffer; if it is 0 the buffer is simply emptied.
                BufferedCount = (count - num) % BlockSize;
                if (BufferedCount > 0)
                {
                    SystemUtils.CopyArray(data, offset + count - BufferedCount, PendingBlock, 0, BufferedCount);
                    return;
                }
            }
            else
            {
                // Absorbs the largest whole-block part at once. For example, with 10 bytes
                // buffered and count 200: num = 62, 138 bytes remain, 72 are absorbed here and the
                // last 66 are buffered.
                var array = new byte[count - num - (count - num) % BlockSize];
                SystemUtils.CopyArray(data, offset + num, array, 0, array.Length);
                Absorb(array, array.Length);
                BufferedCount = (count - num) % BlockSize;
                if (BufferedCount > 0)
                {
                    SystemUtils.CopyArray(data, offset + count - BufferedCount, PendingBlock, 0, BufferedCount);
                }
            }
        }

        public override void Initialize()
        {
            BufferedCount = 0;
            State = new ulong[5][];
            for (int i = 0; i < State.Length; i++)
            {
                State[i] = new ulong[5];
            }
            // 144 bytes is larger than the 72-byte rate, so PendingBlock.Length is also 144 in
            // CopyStateTo.
            PendingBlock = new byte[144];
        }

        private byte[] Pad(byte[] data, int length)
        {
            // Rounds up to the next multiple of BlockSize, always adding at least one byte. With a
            // partial buffer this is one block: 10 bytes give 72, and 0 bytes give 72 as well.
            int num = length + BlockSize - length % BlockSize;
            var array = new byte[num];
            SystemUtils.CopyArray(data, 0, array, 0, length);
            if (length % BlockSize == BlockSize - 1)
            {
                // When only one byte is free, the start and end markers (1 and 128) are merged
                // into one byte, 129.
                array[length] = 129;
            }
            else
            {
                if (PaddingVariant == 2)
                {
                    array[length] = 6;
                }
                else
                {
                    array[length] = 1;
                }
                // Marks the last byte of the padded block. For 10 buffered bytes, array[10] is the
                // start marker and array[71] = 128.
                array[num - 1] = 128;
            }
            return array;
        }

        private void Absorb(byte[] data, int length)
        {
            // Only whole blocks may be absorbed; HashCore and Pad always pass multiples of
            // BlockSize.
            if (length % BlockSize != 0)
            {
                throw new DecodeException(BlockTransformer.DecodeString(208580603, null, 15, 4));
            }
            int num = BlockSize / 8;
            for (int i = 0; i < length / BlockSize; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    for (int k = 0; k < 5; k++)
                    {
                        if (j + 5 * k < num)
                        {
                            // Block i begins at byte i * 72, and lane x + 5y takes the 8 bytes
                            // starting at (lane + 9i) * 8.
                            State[j][k] ^= ReadLane(data, (j + i * num + 5 * k) * 8);
                        }
                    }
                }
                Permute(State);
            }
        }

        /// <summary>
        /// Reads 8 bytes starting at index as a little-endian 64-bit value.
        /// </summary>
        private static ulong ReadLane(byte[] data, int index)
        {
            return ((ulong)data[index + 7] << 56)
                | ((ulong)data[index + 6] << 48)
                | ((ulong)data[index + 5] << 40)
                | ((ulong)data[index + 4] << 32)
                | ((ulong)data[index + 3] << 24)
                | ((ulong)data[index + 2] << 16)
                | ((ulong)data[index + 1] << 8)
                | (ulong)data[index];
        }

        static Keccak512Hash()
        {
            PacketCodec.RegisterResourceResolver();
            Keccak512Hash.RoundConstants = new ulong[]
            {
                1uL,
                32898uL,
                9223372036854808714uL,
                9223372039002292224uL,
                32907uL,
                2147483649uL,
                9223372039002292353uL,
                9223372036854808585uL,
                138uL,
                136uL,
                2147516425uL,
                2147483658uL,
                2147516555uL,
                9223372036854775947uL,
                9223372036854808713uL,
                9223372036854808579uL,
                9223372036854808578uL,
                9223372036854775936uL,
                32778uL,
                9223372039002259466uL,
                9223372039002292353uL,
                9223372036854808704uL,
                2147483649uL,
                9223372039002292232uL
            };
            var array = new ulong[5][];
            array[0] = new ulong[] { 0uL, 36uL, 3uL, 41uL, 18uL };
            array[1] = new ulong[] { 1uL, 44uL, 10uL, 45uL, 2uL };
            array[2] = new ulong[] { 62uL, 6uL, 43uL, 15uL, 61uL };
            array[3] = new ulong[] { 28uL, 55uL, 25uL, 21uL, 56uL };
            array[4] = new ulong[] { 27uL, 20uL, 39uL, 8uL, 14uL };
            Keccak512Hash.RotationOffsets = array;
        }

        private static void Permute(ulong[][] state)
        {
            // Runs the 24 rounds in order, each with its own constant.
            for (int i = 0; i < 24; i++)
            {
                Round(state, RoundConstants[i]);
            }
        }

        private static void Round(ulong[][] state, ulong roundConstant)
        {
            var array = new ulong[5];
            var array2 = new ulong[5];
            var array3 = new ulong[5][];
            for (int i = 0; i < 5; i++)
            {
                array3[i] = new ulong[5];
            }
            for (int j = 0; j < 5; j++)
            {
                // XOR of each column x across its five lanes.
                array[j] = (state[j][0] ^ state[j][1] ^ state[j][2] ^ state[j][3] ^ state[j][4]);
            }
            for (int k = 0; k < 5; k++)
            {
                // Each column is mixed with its left neighbour and with its right neighbour
                // rotated by 1; the % 5 wraps the index from 0 back to 4.
                array2[k] = (array[(k + 4) % 5] ^ (array[(k + 1) % 5] << 1 | array[(k + 1) % 5] >> 63));
            }
            for (int l = 0; l < 5; l++)
            {
                for (int m = 0; m < 5; m++)
                {
                    state[l][m] = (state[l][m] ^ array2[l]);
                }
            }
            for (int n = 0; n < 5; n++)
            {
                for (int num = 0; num < 5; num++)
                {
                    // Rotates each lane and moves it to position [y][(2x + 3y) mod 5]. With an
                    // offset of 0, C# masks the shift count 64 to 0, so the lane stays the same.
                    array3[num][Mod(2 * n + 3 * num, 5)] = (state[n][num] << (int)RotationOffsets[n][num] | state[n][num] >> 64 - (int)RotationOffsets[n][num]);
                }
            }
            for (int num2 = 0; num2 < 5; num2++)
            {
                for (int num3 = 0; num3 < 5; num3++)
                {
                    // Nonlinear step: each lane is XORed with the AND of the inverted next lane
                    // and the one after it, along x.
                    state[num2][num3] = (array3[num2][num3] ^ ~array3[Mod(num2 + 1, 5)][num3] & array3[Mod(num2 + 2, 5)][num3]);
                }
            }
            state[0][0] = (state[0][0] ^ roundConstant);
        }

        /// <summary>
        /// Returns a remainder in the range 0 to modulus - 1 for a positive modulus; for example
        /// Mod(-3, 5) = 2. A negative modulus is handled by negating both arguments.
        /// </summary>
        private static int Mod(int value, int modulus)
        {
            int num;
            if (modulus >= 0)
            {
                num = value % modulus;
                if (num < 0)
                {
                    num += modulus;
                }
            }
            else
            {
                num = Mod(-value, -modulus);
            }
            return num;
        }
    }
}
