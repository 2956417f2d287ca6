/*
 * Runs a block-offset authenticated encryption mode on a GcmContext using AesCore. SetupContext
 * derives the key schedule, the zero-block encryption, a doubling table and a starting offset from
 * the nonce, then buffers any additional data. ProcessBlock ciphers one block between XORs with a
 * running offset, which changes by a table entry chosen from the trailing zero bits of the block
 * index, while a plaintext checksum grows. Additional data blocks are enciphered and summed in the
 * same way. FinalizeData handles the remaining bytes, closes the additional data and writes the
 * tag from the checksum, offset and sums.
 */
using System;
using System.Security.Cryptography;

namespace QueryEngine
{
    /// <summary>
    /// Block processing, tag computation and additional authenticated data handling for a GcmContext.
    /// </summary>
    internal sealed class GcmEngine : AesGcmAlgorithm
    {
        public GcmEngine()
            : base()
        {
        }

        /// <summary>
        /// Must run before any block; every running buffer and counter is restarted. h is the tag
        /// length in bits (96 gives a TagSize of 12), d is the key, and e is the nonce, which must
        /// be 1 to 15 bytes.
        /// </summary>
        public static void SetupContext(GcmContext a, bool b, byte[] d, byte[] e, byte[] g, int h)
        {
            a.Encrypting = b;

            a.TagSize = h / 8;
            a.ForwardKeys = new uint[64];
            a.InverseKeys = new uint[64];
            a.RoundCount = AesCore.m(d, 0, d.Length, a.ForwardKeys, a.InverseKeys);

            // When encrypting, ProcessBlock enciphers with InverseKeys through AesCore.r, so the
            // forward schedule is copied over it.
            if (b)
            {
                // use the same key for encyrption and decyrption
                Array.Copy(a.ForwardKeys, 0, a.InverseKeys, 0, 64);
            }

            a.HashKey = new byte[16];
            AesCore.r(a.HashKey, a.ForwardKeys, a.RoundCount);

            DoubleBlock(a.HashKey, 0, a.CounterBlock);

            // The table starts with one entry, the double of CounterBlock, which is HashKey
            // doubled twice.
            a.Ghasher = new ByteBuffer();
            DoubleBlock(a.CounterBlock, 0, a.BlockBuffer);
            a.Ghasher.AppendBytes(a.BlockBuffer);

            ComputeNonceBlock(e, a);
            // The low 6 bits of the last nonce byte, 0 to 63, choose the bit shift into TempBlock;
            // ComputeNonceBlock clears those bits before encrypting.
            int uToPad = e[e.Length - 1] & 63;
            ShiftInitialCounter(uToPad, a);

            a.TagAccumulator = new byte[16];

            a.EncryptedCounter = new byte[16];
            a.GhashInput = new byte[16];
            a.GhashBuffer = new byte[16];

            a.BufferedCount = 0;
            a.AadBlockIndex = 0;
            a.DataBlockIndex = 0;

            // A null g means no additional data; an empty array passes through BufferAad with no
            // effect.
            if (g != null)
            {
                BufferAad(g, a);
            }
        }

        // Accumulates additional authenticated data and processes every full block.
        internal static void BufferAad(byte[] a, GcmContext b)
        {
            // Bytes carry over in GhashBuffer between calls. Each 16th byte triggers a block, and
            // ProcessAadBlock resets BufferedCount to 0, so a 20-byte input leaves 4 bytes pending
            // for FinalizeData.
            for (int i = 0; i < a.Length; i++)
            {
                b.GhashBuffer[b.BufferedCount] = a[i];
                b.BufferedCount++;
                if (b.BufferedCount == 16)
                {
                    ProcessAadBlock(b);
                }
            }
        }

        internal static void ProcessFullBlocks(GcmContext a, byte[] b, int d, int e, byte[] g, int h)
        {
            // Handles e / 16 whole blocks, so e = 40 processes 2 and ignores the last 8. Each
            // block is copied through BlockBuffer, so input and output may be the same region.
            int num = e / 16;
            for (int i = 0; i < num; i++)
            {
                Array.Copy(b, d + i * 16, a.BlockBuffer, 0, 16);
                ProcessBlock(a, a.BlockBuffer);
                Array.Copy(a.BlockBuffer, 0, g, h + i * 16, 16);
            }
        }

        // to compute the encipher for encryption, or decypher for decyrption
        internal static void ProcessBlock(GcmContext a, byte[] b)
        {
            // The checksum takes the plaintext: before ciphering when encrypting, and after
            // deciphering when decrypting.
            if (a.Encrypting)
            {
                XorBlock(a.TagAccumulator, b, 0);
            }
            a.DataBlockIndex += 1L;

            // Block indices 1, 2, 3 and 4 have 0, 1, 0 and 2 trailing zeros, so they XOR the table
            // entries at byte offsets 0, 16, 0 and 32 into the offset.
            int num = ExtendTable(CountTrailingZeros(a.DataBlockIndex), a);

            XorBlock(a.Keystream, a.Ghasher.GetRawBuffer(), num);
            XorBlock(b, a.Keystream, 0);
            if (a.Encrypting)
            {
                AesCore.r(b, a.InverseKeys, a.RoundCount);
                XorBlock(b, a.Keystream, 0);
            }
            else
            {
                AesCore.T(b, a.InverseKeys, a.RoundCount);
                XorBlock(b, a.Keystream, 0);
                XorBlock(a.TagAccumulator, b, 0);
            }
        }

        // Processes the remaining data and writes the tag into d.
        internal static void FinalizeData(GcmContext a, byte[] b, byte[] d)
        {
            // Whole blocks are processed in place, then the method recurses on the tail of under
            // 16 bytes, which also writes the tag. The tail's result is copied back; for example,
            // with 37 bytes, 32 are processed here and 5 in the recursive call.
            if (b.Length >= 16)
            {
                int num = b.Length % 16;
                int num2 = b.Length - num;

                ProcessFullBlocks(a, b, 0, num2, b, 0);
                byte[] array = new byte[num];
                Array.Copy(b, num2, array, 0, num);

                FinalizeData(a, array, d);
                Array.Copy(array, 0, b, num2, num);
                return;
            }

            // Pending additional data is padded and mixed using HashKey as its offset instead of a
            // table entry.
            if (a.BufferedCount > 0)
            {
                ApplyPadding(a.GhashBuffer, a.BufferedCount);
                MixAad(a.HashKey, 0, a);
            }

            int num3 = b.Length;
            // A short final block is not ciphered directly. The offset, advanced by HashKey, is
            // encrypted into a pad that is XORed over the bytes, and only num3 bytes are copied
            // back.
            if (num3 > 0)
            {
                byte[] array2 = new byte[16];
                if (num3 >= 16)
                {
                    throw new CryptographicException("Invalid arg: data");
                }
                Array.Copy(b, 0, array2, 0, num3);

                // when encrypting, the plaintext is added to the checksum before the transform
                if (a.Encrypting)
                {
                    ApplyPadding(array2, num3);
                    XorBlock(a.TagAccumulator, array2, 0);
                }

                XorBlock(a.Keystream, a.HashKey, 0);
                byte[] array3 = new byte[16];
                Array.Copy(a.Keystream, 0, array3, 0, array3.Length);

                AesCore.r(array3, a.ForwardKeys, a.RoundCount);
                XorBlock(array2, array3, 0);
                Array.Copy(array2, 0, b, 0, num3);

                // when decrypting, the plaintext is added to the checksum after the transform
                if (!a.Encrypting)
                {
                    ApplyPadding(array2, num3);
                    XorBlock(a.TagAccumulator, array2, 0);
                }
            }

            // The tag input is checksum ^ offset ^ CounterBlock. After encryption, the additional
            // data sum is XORed in, and the first TagSize bytes go to d, which must be at least
            // that long.
            XorBlock(a.TagAccumulator, a.Keystream, 0);
            XorBlock(a.TagAccumulator, a.CounterBlock, 0);
            AesCore.r(a.TagAccumulator, a.ForwardKeys, a.RoundCount);
            XorBlock(a.TagAccumulator, a.EncryptedCounter, 0);
            Array.Copy(a.TagAccumulator, 0, d, 0, a.TagSize);
        }

        // Processes one full block of additional authenticated data and resets the buffer.
        private static void ProcessAadBlock(GcmContext a)
        {
            // Uses the same offset scheme as data blocks, but with its own index, AadBlockIndex.
            a.AadBlockIndex += 1L;
            int num = CountTrailingZeros(a.AadBlockIndex);

            int num2 = ExtendTable(num, a);
            ApplyAadBlock(num2, a);

            // reset adtional auth buffer
            a.BufferedCount = 0;
        }

        private static void ApplyAadBlock(int a, GcmContext b)
        {
            MixAad(b.Ghasher.GetRawBuffer(), a, b);
        }

        /// <summary>
        /// Advances the additional data offset GhashInput by the 16 bytes at a[b] and XORs it over
        /// the buffered block. The result is enciphered in place in GhashBuffer and added to
        /// EncryptedCounter.
        /// </summary>
        private static void MixAad(byte[] a, int b, GcmContext d)
        {
            XorBlock(d.GhashInput, a, b);
            XorBlock(d.GhashBuffer, d.GhashInput, 0);
            AesCore.r(d.GhashBuffer, d.ForwardKeys, d.RoundCount);
            XorBlock(d.EncryptedCounter, d.GhashBuffer, 0);
        }

        private static int ExtendTable(int a, GcmContext b)
        {
            // Ensures entry a exists by doubling the previous entry until the table has a+1
            // entries, then returns a*16, that entry's byte offset. For example, with 1 entry and
            // a = 2, it appends entries 1 and 2 and returns 32.
            int num = b.Ghasher.Length();
            int num2 = num >> 4;
            byte[] value = new byte[16];

            for (int i = num2; i <= a; i++)
            {
                int uOffSet = (i << 4) - 16;
                byte[] t = b.Ghasher.GetRawBuffer();
                DoubleBlock(t, uOffSet, value);
                b.Ghasher.AppendBytes(value);
            }
            int num3 = a << 4;
            return num3;
        }

        private static void ShiftInitialCounter(int a, GcmContext b)
        {
            // Takes 16 bytes of TempBlock starting at bit a. For example, a = 10 gives byte offset
            // 1 and shift 2, so ShiftedBlock[0] = TempBlock[1] << 2 | TempBlock[2] >> 6. Since a
            // is at most 63, reads stay within the 24 bytes.
            int num = a % 8;
            int num2 = a / 8;
            if (num == 0)
            {
                Array.Copy(b.TempBlock, num2, b.ShiftedBlock, 0, 16);
            }
            else
            {
                for (int i = 0; i < 16; i++)
                {
                    int num3 = b.TempBlock[num2] & 255;
                    num2++;
                    int num4 = b.TempBlock[num2] & 255;
                    b.ShiftedBlock[i] = (byte)(num3 << num | num4 >> 8 - num);
                }
            }
            Array.Copy(b.ShiftedBlock, 0, b.Keystream, 0, 16);
        }

        private static void ComputeNonceBlock(byte[] a, GcmContext b)
        {
            // Right-aligns the nonce in 16 bytes, puts TagSize << 4 in byte 0, sets bit 0 of the
            // byte before the nonce, clears the low 6 bits of the last byte and encrypts. For
            // example, an 11-byte nonce fills bytes 5 to 15 and marks byte 4. TempBlock receives
            // the result plus 8 bytes of adjacent-byte XORs.
            byte[] array = new byte[16];
            Array.Copy(a, 0, array, array.Length - a.Length, a.Length);
            array[0] = (byte)(b.TagSize << 4);
            array[15 - a.Length] |= 1;
            array[15] = (byte)(array[15] & 192);
            AesCore.r(array, b.ForwardKeys, b.RoundCount);
            Array.Copy(array, 0, b.TempBlock, 0, 16);
            for (int i = 0; i < 8; i++)
            {
                b.TempBlock[16 + i] = (byte)(array[i] ^ array[i + 1]);
            }
        }

        private static void ApplyPadding(byte[] a, int b)
        {
            // Applies padding. The byte array size is >= (paddingIndex + 1)
            a[b] = 128;
            // For example, b = 5 sets a[5] = 128 and zeroes a[6] to a[15]; b must be below 16.
            b++;

            while (b < 16)
            {
                a[b] = 0;
                b++;
            }
        }

        private static void DoubleBlock(byte[] a, int b, byte[] d)
        {
            // Writes a shifted left by one bit into d and XORs 135 into d[15] only on a carry out:
            // a carry of 1 shifts 135 by 0, while a carry of 0 shifts it by 8, giving 0.
            int num = ShiftLeft(a, b, d);
            d[15] ^= (byte)(135 >> ((1 - num) << 3));
        }

        private static int ShiftLeft(byte[] a, int b, byte[] d)
        {
            // Goes from byte 15 upward, so each byte takes the top bit of the byte after it;
            // returns the top bit of a[b].
            int num = 0;
            for (int i = 15; i >= 0; i--)
            {
                int num2 = a[b + i] & 255;
                d[i] = (byte)(num2 << 1 | num);
                num = (num2 >> 7 & 1);
            }
            return num;
        }

        private static void XorBlock(byte[] a, byte[] b, int d)
        {
            // XORs b[d] to b[d+15] into a[0] to a[15], so b needs at least d+16 bytes.
            for (int i = 15; i >= 0; i--)
            {
                a[i] ^= b[d + i];
            }
        }

        private static int CountTrailingZeros(long a)
        {
            // For example, 12 (binary 1100) gives 2, and 0 gives 64 instead of looping forever.
            int num = 0;
            int result;
            if (a == 0L)
            {
                result = 64;
            }
            else
            {
                while ((a & 1L) == 0L)
                {
                    num++;
                    a >>= 1;
                }
                result = num;
            }
            return result;
        }
    }
}
