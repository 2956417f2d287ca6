using System;
using System.Security.Cryptography;

namespace QueryEngine
{
    /// <summary>
    /// GCM routines (GHASH and counter mode) operating on a GcmState.
    /// </summary>
    internal sealed class GcmCore : GcmBase
    {
        public GcmCore()
        {
        }

        /// <summary>
        /// a.V and a.o are not set here and must be assigned first, since BuildTables passes them
        /// to AesCore.r.
        /// </summary>
        internal static void Initialize(GcmState a)
        {
            a.O = new byte[16];
            a.x = new byte[16];
            a.L = new byte[16];
            a.D = new byte[16];
            a.w = 0;
            a.aqt = 0;
            // e stays true only while at most 12 bytes have been absorbed in phase 0; with exactly
            // 12, ProcessMessage uses them directly as the counter.
            a.e = true;
            a.Q = 0UL;
            a.I = 0UL;
            a.U = new ulong[16];
            a.b = new ulong[16];
            a.K = null;
            // IncrementCounter decrements c and throws once it is 0.
            a.c = -1;

            BuildTables(a);
        }
        /// <summary>
        /// Encrypts a zero block to get the hash key, then fills U (low 64 bits) and b (high 64
        /// bits) with its products by each 4-bit value. Entry 8 is the key itself, entries 4, 2 and
        /// 1 are successive one-bit right shifts, and the rest are XORs; for example, entry 5 is
        /// entry 4 ^ entry 1.
        /// </summary>
        private static void BuildTables(GcmState a)
        {
            byte[] array = new byte[16];
            AesCore.r(array, a.V, a.o);
            ulong num = ReadUInt32(array, 0);
            ulong num2 = ReadUInt32(array, 4);
            ulong num4;
            ulong num3 = num << 32 | num2;
            num = ReadUInt32(array, 8);
            num2 = ReadUInt32(array, 12);
            ulong num5 = num << 32 | num2;
            a.U[8] = num5;
            a.b[8] = num3;
            int i = 4;
            // i runs through 4, 2 and 1. When the bit shifted out of the low half is 1, the
            // constant is folded into the high half; otherwise num4 is 0.
            while (i > 0)
            {
                num4 = (num5 & 1UL) * 3774873600UL;
                num5 = ((num3 << 63) | (num5 >> 1));
                num3 = (num3 >> 1) ^ (num4 << 32);
                a.U[i] = num5;
                a.b[i] = num3;
                i >>= 1;
            }
            // For i = 2, 4 and 8, this fills entries i to 2i-1 from entry i and entries 0 to i-1.
            // Entry 0 stays zero, so entry i is unchanged and all 16 entries end up set.
            for (i = 2; i <= 8; i *= 2)
            {
                num5 = a.U[i];
                num3 = a.b[i];
                for (int j = 0; j < i; j++)
                {
                    a.U[i + j] = num5 ^ a.U[j];
                    a.b[i + j] = num3 ^ a.b[j];
                }
            }
        }

        /// <summary>
        /// Absorbs additional authenticated data into the GHASH state.
        /// </summary>
        /// <param name="a">The state.</param>
        /// <param name="b">Additional authenticated data.</param>
        public static void AbsorbAad(GcmState a, byte[] b)
        {
            // Allowed only in phase 0, before ProcessMessage has turned these bytes into the
            // counter.
            if (a.aqt != 0)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid call.");
            }
            if (a.w < 0U || a.w >= 16U)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            }
            if (b == null)
            {
                b = new byte[0];
            }
            // Once more than 12 bytes in total are seen, the 12-byte shortcut is disabled for
            // good; for example, 8 bytes then 5 bytes gives 13 and clears e.
            if ((long)b.Length + (long)((ulong)a.w) > 12L)
            {
                a.e = false;
            }
            int i = 0;
            int j = 0;
            // With no pending bytes, whole blocks are hashed straight from b, and j then points at
            // the first leftover byte.
            if (a.w == 0U)
            {
                for (i = 0; i < (b.Length & -16); i += 16)
                {
                    for (int m = 0; m < 16; m++)
                    {
                        a.O[m] ^= b[i + m];
                    }
                    MultiplyH(a, a.O);
                    a.Q += 128UL;
                }
                j += i;
            }
            // Leftover bytes collect in D and are hashed each time 16 are gathered, so w stays
            // between 0 and 15 after this method.
            for (; i < b.Length; i++)
            {
                a.D[(int)a.w] = b[j];
                j++;
                a.w += 1U;
                if (a.w == 16U)
                {
                    for (int k = 0; k < 16; k++)
                    {
                        a.O[k] ^= a.D[k];
                    }
                    MultiplyH(a, a.O);
                    a.w = 0U;
                    a.Q += 128UL;
                }
            }
        }
        /// <summary>
        /// Derives the initial counter on first use and absorbs further data into the GHASH state.
        /// </summary>
        /// <param name="a">The state.</param>
        /// <param name="b">Input data.</param>
        public static void ProcessMessage(GcmState a, byte[] b)
        {
            if (a.w > 16U || a.w < 0U)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            }
            // On the first call after phase 0, derives the initial counter x and saves a copy in L
            // for FinalizeTag.
            if (a.aqt == 0)
            {
                // With exactly 12 absorbed bytes, the counter is those bytes followed by 00 00 00
                // 01.
                if (a.e && a.w == 12U)
                {
                    Array.Copy(a.D, 0, a.x, 0, 12);
                    a.x[12] = 0;
                    a.x[13] = 0;
                    a.x[14] = 0;
                    a.x[15] = 1;
                }
                else
                {
                    // Otherwise the bytes are hashed, followed by a block carrying their bit
                    // length in its last 8 bytes; for example, 20 bytes gives a length field of
                    // 160.
                    for (int i = 0; (long)i < (long)((ulong)a.w); i++)
                    {
                        a.O[i] ^= a.D[i];
                    }
                    if (a.w != 0U)
                    {
                        a.Q += (ulong)a.w * 8UL;
                        MultiplyH(a, a.O);
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        a.D[i] = 0;
                    }
                    GcmCore.WriteUInt32((uint)(a.Q >> 32), a.D, 8);
                    GcmCore.WriteUInt32((uint)a.Q, a.D, 12);
                    for (int i = 0; i < 16; i++)
                    {
                        a.O[i] ^= a.D[i];
                    }
                    MultiplyH(a, a.O);
                    Array.Copy(a.O, 0, a.x, 0, 16);
                    a.O = new byte[16];
                }
                // Both paths reset D, w and Q so that phase 1 starts counting from zero.
                Array.Copy(a.x, 0, a.L, 0, 16);
                a.D = new byte[16];
                a.w = 0U;
                a.Q = 0UL;
                a.aqt = 1;
            }
            // From here on, bytes are additional data XORed straight into O, with a multiplication
            // per full block and Q counting their bits.
            if (a.aqt != 1 || a.w >= 16U)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            }
            if (b == null)
            {
                b = new byte[0];
            }
            int j = 0;
            int k = 0;
            if (a.w == 0U)
            {
                for (j = 0; j < (b.Length & -16); j += 16)
                {
                    for (int n = 0; n < 16; n++)
                    {
                        a.O[n] ^= b[j + n];
                    }
                    MultiplyH(a, a.O);
                    a.Q += 128UL;
                }
                k += j;
            }
            for (; j < b.Length; j++)
            {
                a.O[(int)a.w] ^= b[k];
                k++;
                a.w += 1U;
                if (a.w == 16U)
                {
                    MultiplyH(a, a.O);
                    a.w = 0U;
                    a.Q += 128UL;
                }
            }
        }

        /// <summary>
        /// Applies the counter mode keystream and absorbs the ciphertext into the GHASH state.
        /// </summary>
        /// <param name="a">The state.</param>
        /// <param name="b">Plaintext (input when encrypting, output when decrypting).</param>
        /// <param name="f">Ciphertext (output when encrypting, input when decrypting).</param>
        /// <param name="g">True to encrypt, false to decrypt.</param>
        public static void TransformCtr(GcmState a, byte[] b, byte[] f, bool g)
        {
            if (a.w > 16U || a.w < 0U)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            }
            // On the first data call, flushes a partial block of additional data, adding only its
            // real bits to Q. It then steps the counter and encrypts it into D as the first
            // keystream block, leaving the unincremented counter in L.
            if (a.aqt == 1)
            {
                if (a.w != 0U)
                {
                    a.Q += (ulong)a.w * 8UL;
                    MultiplyH(a, a.O);
                }
                IncrementCounter(a);
                Array.Copy(a.x, 0, a.D, 0, 16);
                AesCore.r(a.D, a.V, a.o);
                a.w = 0U;
                a.aqt = 2;
            }
            // After FinalizeTag, aqt is 0, so a later call without a new ProcessMessage fails
            // here.
            if (a.aqt != 2)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            }
            if (b == null)
            {
                b = new byte[0];
            }

            int i = 0;
            // With no partial block pending, whole blocks are handled 16 bytes at a time. The hash
            // always takes the ciphertext, which is f in both directions.
            if (a.w == 0U)
            {
                if (g)
                {
                    for (i = 0; i < (b.Length & -16); i += 16)
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            f[i + j] = (byte)(b[i + j] ^ a.D[j]);
                            a.O[j] ^= f[i + j];
                        }
                        a.I += 128UL;
                        MultiplyH(a, a.O);
                        IncrementCounter(a);
                        Array.Copy(a.x, 0, a.D, 0, 16);
                        AesCore.r(a.D, a.V, a.o);
                    }
                }
                else
                {
                    for (i = 0; i < (b.Length & -16); i += 16)
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            a.O[j] ^= f[i + j];
                            b[i + j] = (byte)(f[i + j] ^ a.D[j]);
                        }
                        a.I += 128UL;
                        MultiplyH(a, a.O);
                        IncrementCounter(a);
                        Array.Copy(a.x, 0, a.D, 0, 16);
                        AesCore.r(a.D, a.V, a.o);
                    }
                }
            }
            // Handles the byte-wise tail. A completed block is hashed only when another byte
            // arrives, so w may be 16 between calls; the next call or FinalizeTag finishes that
            // block.
            for (; i < b.Length; i++)
            {
                if (a.w == 16U)
                {
                    a.I += 128UL;
                    MultiplyH(a, a.O);
                    IncrementCounter(a);
                    Array.Copy(a.x, 0, a.D, 0, 16);
                    AesCore.r(a.D, a.V, a.o);
                    a.w = 0U;
                }
                byte b2;
                // Encrypting writes f = b ^ keystream and decrypting writes b = f ^ keystream;
                // either way b2 is the ciphertext byte.
                if (g)
                {
                    f[i] = (byte)(b[i] ^ a.D[(int)a.w]);
                    b2 = f[i];
                }
                else
                {
                    b2 = f[i];
                    b[i] = (byte)(f[i] ^ a.D[(int)a.w]);
                }
                a.O[(int)a.w] ^= b2;
                a.w += 1U;
            }
        }

        /// <summary>
        /// Executes the GHASH finalization algorithm
        /// </summary>
        /// <param name="a">The state.</param>
        /// <param name="b">Computed MAC tag.</param>
        public static void FinalizeTag(GcmState a, byte[] b)
        {
            if (a.w > 16U || a.w < 0U)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            }
            if (a.aqt != 2)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            }
            // Hashes the last partial block with its real length; for example, w = 5 adds 40 bits
            // to I, and w = 16 adds a full 128.
            if (a.w != 0U)
            {
                a.I += (ulong)a.w * 8UL;
                MultiplyH(a, a.O);
            }
            // The length block carries the bits of additional data in its first 8 bytes and the
            // bits of ciphertext in its last 8.
            GcmCore.WriteUInt32((uint)(a.Q >> 32), a.D, 0);
            GcmCore.WriteUInt32((uint)a.Q, a.D, 4);
            GcmCore.WriteUInt32((uint)(a.I >> 32), a.D, 8);
            GcmCore.WriteUInt32((uint)a.I, a.D, 12);
            for (int i = 0; i < 16; i++)
            {
                a.O[i] ^= a.D[i];
            }
            MultiplyH(a, a.O);
            // Encrypts the saved initial counter L; XORing it with the hash gives the tag.
            Array.Copy(a.L, 0, a.D, 0, 16);
            AesCore.r(a.D, a.V, a.o);

            int j = 0;
            // Writes the smaller of 16 and b.Length bytes, so a shorter b receives a truncated
            // tag.
            while (j < 16 && j < b.Length)
            {
                b[j] = (byte)(a.D[j] ^ a.O[j]);
                j++;
            }
            a.aqt = 0;
        }

        private static ulong ReadUInt32(byte[] a, int b)
        {
            // Reads 4 bytes big-endian; for example, 01 02 03 04 gives 0x01020304. The masks drop
            // the sign extension that the int shift causes when the top byte is 0x80 or more.
            ulong num = (ulong)(a[b] << 24) & 4278190080UL | (ulong)(a[b + 1] << 16) & 16711680UL | (ulong)(a[b + 2] << 8) & 65280UL | ((ulong)a[b + 3] & 255UL);
            return num;
        }

        private static void WriteUInt32(uint a, byte[] b, int f)
        {
            // Writes a big-endian into b[f] to b[f+3].
            b[f] = (byte)(a >> 24);
            b[f + 1] = (byte)(a >> 16);
            b[f + 2] = (byte)(a >> 8);
            b[f + 3] = (byte)a;
        }

        /// <summary>
        /// Multiplies the 16-byte block b by the hash key in place using the tables, with num2 as
        /// the high half of the accumulator and num as the low half. Nibbles are taken from byte 15
        /// down to byte 0, low nibble before high. Before each nibble after the first, the
        /// accumulator shifts right by 4, and the dropped nibble is reduced through ReductionTable.
        /// </summary>
        private static void MultiplyH(GcmState a, byte[] b)
        {
            // Starts from the table entry for the lowest nibble, so the i == 15 pass skips the
            // low-nibble shift step.
            byte b2 = (byte)(b[15] & 15);
            ulong num = a.U[(int)b2];
            ulong num2 = a.b[(int)b2];
            for (int i = 15; i >= 0; i--)
            {
                b2 = (byte)(b[i] & 15);
                byte b3 = (byte)(((int)b[i] & 255) >> 4);
                if (i != 15)
                {
                    uint num3 = (uint)(num & 15UL);
                    num = (num2 << 60 | num >> 4);
                    num2 >>= 4;
                    num2 ^= ReductionTable[(int)num3] << 48;
                    num ^= a.U[(int)b2];
                    num2 ^= a.b[(int)b2];
                }
                uint num3b = (uint)(num & 15UL);
                num = (num2 << 60 | num >> 4);
                num2 >>= 4;
                num2 ^= ReductionTable[(int)num3b] << 48;
                num ^= a.U[(int)b3];
                num2 ^= a.b[(int)b3];
            }
            // Stores the result big-endian, high half first, overwriting b.
            GcmCore.WriteUInt32((uint)(num2 >> 32), b, 0);
            GcmCore.WriteUInt32((uint)num2, b, 4);
            GcmCore.WriteUInt32((uint)(num >> 32), b, 8);
            GcmCore.WriteUInt32((uint)num, b, 12);
        }

        private static void IncrementCounter(GcmState a)
        {
            // Throws once c has reached 0 and otherwise decrements it on each call; Initialize
            // starts c at -1.
            if (a.c == 0)
            {
                throw new System.Security.Cryptography.CryptographicException("Too many blocks.");
            }
            a.c--;
            // Only the last 4 bytes of x count, big-endian with wraparound. For example, 00 00 00
            // FF becomes 00 00 01 00, and FF FF FF FF becomes 00 00 00 00 with byte 11 untouched.
            int num = 15;
            while (num >= 12)
            {
                a.x[num] = (byte)((int)(a.x[num] += 1) & 255);
                if ((int)a.x[num] != 0)
                {
                    break;
                }
                num--;
            }
        }

        /// <summary>
        /// Indexed by the 4 bits shifted out of the accumulator; MultiplyH places the chosen entry
        /// in the top 16 bits of the high half.
        /// </summary>
        private static ulong[] ReductionTable = new ulong[]{0UL, 7200UL, 14400UL, 9312UL, 28800UL, 27808UL, 18624UL, 21728UL, 57600UL, 64800UL, 55616UL, 50528UL, 37248UL, 36256UL, 43456UL, 46560UL};
    }
}
