/*
 * Computes a 128-bit digest through the HashAlgorithm pipeline. HashCore gathers input into a
 * 64-byte buffer in the shared state and calls ProcessBlock each time the buffer fills. HashFinal
 * pads the last block, appends the bit length and writes the four chaining words out as bytes.
 * ProcessBlock runs three rounds of sixteen steps with the MD4 boolean functions and rotation
 * amounts, then resets the buffer count to zero, which both callers rely on. Four static helpers
 * act only when two key arguments XOR to a fixed value.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Ciphers {
    internal sealed class Md5Algorithm : HashAlgorithm {
        private uint[] block;
        /// <summary>
        /// Shared hashing state: words holds the four chaining values, bytes the pending block,
        /// count the filled bytes of that block (0 to 64), and position the total number of input
        /// bytes.
        /// </summary>
        private ManagedHmac.WorkBuffer state;

        [System.Security.SecuritySafeCritical]
        static Md5Algorithm() {
            // Runs once, before the type is first used, so the resolver is registered before any
            // instance exists.
            ResourceProvider.RegisterResourceResolver();
        }

        public Md5Algorithm()
        {
            // The constructor leaves the chaining words zero; Initialize gives them their starting
            // values.
            object b = new uint[4];
            state.words = b as uint[];
            object c = new byte[64];
            state.bytes = (byte[])c;
            block = new uint[16];
            int e = 0;
            state.count = e;
            long h = 0;
            state.position = h;
            HashSizeValue = 128;
            Sha224Core.InitializeHash<HashAlgorithm>(this, 'ƞ', 504);
        }

        public override void Initialize() {
            // Clearing count and position drops any partial block and the running length, so an
            // instance can be reused after HashFinal zeroes the words.
            state.count = 0;
            state.position = 0;
            state.words[0] = 1732584193u;
            state.words[1] = 4023233417u;
            state.words[2] = 2562383102u;
            state.words[3] = 271733878u;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize) {
            // ProcessBlock sets count back to 0, so the next pass fills a fresh block. For
            // example, 100 bytes into an empty buffer copy 64, compress, then copy 36 that wait
            // for more input or HashFinal.
            while (cbSize > 0) {
                // The loop needs h to be at least 1 and no larger than the room left in the
                // buffer; otherwise it never ends or writes past byte 63.
                int h = ReflectionHelper.MinOf(cbSize, 64 - state.count, 203, 184);
                GeneralHelpers.CopyArray(array, ibStart, state.bytes, state.count, h);
                cbSize -= h;
                ibStart += h;
                // position counts every byte ever added, not just the current block, so HashFinal
                // can encode the full message length.
                state.position += h;
                state.count += h;
                if (state.count == 64) {
                    ProcessBlock();
                }
            }
        }

        protected override byte[] HashFinal() {
            int index = state.count++;
            state.bytes[index] = 128;
            // When the marker leaves fewer than 8 bytes for the length, the rest of this block is
            // zero-filled and compressed, and padding continues in a new block.
            if (state.count > 56) {
                while (state.count < 64) {
                    state.bytes[state.count] = 0;
                    state.count++;
                }
                ProcessBlock();
            }
            while (state.count < 56) {
                state.bytes[state.count] = 0;
                state.count++;
            }
            // Converts bytes to bits: for a 3-byte message position becomes 24, so byte 56 gets 24
            // and bytes 57 to 63 get 0.
            state.position *= 8;
            // Two passes write the 64-bit length little-endian into bytes 56 to 63, low 32 bits
            // first.
            do {
                state.bytes[state.count++] = (byte)(state.position & 255);
                state.bytes[state.count++] = (byte)(state.position >> 8);
                state.bytes[state.count++] = (byte)(state.position >> 16);
                state.bytes[state.count++] = (byte)(state.position >> 24);
                state.position >>= 32;
            } while (state.count < 64);
            ProcessBlock();
            HashValue = new byte[16];
            int s = 0;
            // Each chaining word is written low byte first, then cleared.
            for (int h = 0; h < 4; h++) {
                HashValue[s++] = (byte)(state.words[h] & 255);
                HashValue[s++] = (byte)(state.words[h] >> 8);
                HashValue[s++] = (byte)(state.words[h] >> 16);
                HashValue[s++] = (byte)(state.words[h] >> 24);
                state.words[h] = 0;
            }
            return HashValue;
        }

        private void ProcessBlock() {
            uint a = state.words[0];
            uint b = state.words[1];
            uint c = state.words[2];
            uint d = state.words[3];
            int p = 0;
            // C# evaluates operands left to right, so the four p++ reads take consecutive bytes;
            // bytes 01 02 03 04 give the word 0x04030201.
            for (int i = 0; i < 16; i++) {
                block[i] = (uint)(state.bytes[p++] & 255 | state.bytes[p++] << 8 & 65280 | state.bytes[p++] << 16 & 16711680) | (uint)state.bytes[p++] << 24 & 4278190080u;
            }

            // Round one: each step adds the bitwise select of the other three words and the next
            // message word in order 0 to 15, then rotates left by 3, 7, 11 or 19.
            a += (b & c | ~b & d) + block[0];
            a = a << 3 | a >> 29;
            d += (a & b | ~a & c) + block[1];
            d = d << 7 | d >> 25;
            c += (d & a | ~d & b) + block[2];
            c = c << 11 | c >> 21;
            b += (c & d | ~c & a) + block[3];
            b = b << 19 | b >> 13;
            a += (b & c | ~b & d) + block[4];
            a = a << 3 | a >> 29;
            d += (a & b | ~a & c) + block[5];
            d = d << 7 | d >> 25;
            c += (d & a | ~d & b) + block[6];
            c = c << 11 | c >> 21;
            b += (c & d | ~c & a) + block[7];
            b = b << 19 | b >> 13;
            a += (b & c | ~b & d) + block[8];
            a = a << 3 | a >> 29;
            d += (a & b | ~a & c) + block[9];
            d = d << 7 | d >> 25;
            c += (d & a | ~d & b) + block[10];
            c = c << 11 | c >> 21;
            b += (c & d | ~c & a) + block[11];
            b = b << 19 | b >> 13;
            a += (b & c | ~b & d) + block[12];
            a = a << 3 | a >> 29;
            d += (a & b | ~a & c) + block[13];
            d = d << 7 | d >> 25;
            c += (d & a | ~d & b) + block[14];
            c = c << 11 | c >> 21;
            b += (c & d | ~c & a) + block[15];
            b = b << 19 | b >> 13;

            // Round two uses the majority function, one added constant, rotations 3, 5, 9 and 13,
            // and takes message words column by column: 0, 4, 8, 12, 1, 5 and so on.
            a += (b & c | b & d | c & d) + block[0] + 1518500249u;
            a = a << 3 | a >> 29;
            d += (a & b | a & c | b & c) + block[4] + 1518500249u;
            d = d << 5 | d >> 27;
            c += (d & a | d & b | a & b) + block[8] + 1518500249u;
            c = c << 9 | c >> 23;
            b += (c & d | c & a | d & a) + block[12] + 1518500249u;
            b = b << 13 | b >> 19;
            a += (b & c | b & d | c & d) + block[1] + 1518500249u;
            a = a << 3 | a >> 29;
            d += (a & b | a & c | b & c) + block[5] + 1518500249u;
            d = d << 5 | d >> 27;
            c += (d & a | d & b | a & b) + block[9] + 1518500249u;
            c = c << 9 | c >> 23;
            b += (c & d | c & a | d & a) + block[13] + 1518500249u;
            b = b << 13 | b >> 19;
            a += (b & c | b & d | c & d) + block[2] + 1518500249u;
            a = a << 3 | a >> 29;
            d += (a & b | a & c | b & c) + block[6] + 1518500249u;
            d = d << 5 | d >> 27;
            c += (d & a | d & b | a & b) + block[10] + 1518500249u;
            c = c << 9 | c >> 23;
            b += (c & d | c & a | d & a) + block[14] + 1518500249u;
            b = b << 13 | b >> 19;
            a += (b & c | b & d | c & d) + block[3] + 1518500249u;
            a = a << 3 | a >> 29;
            d += (a & b | a & c | b & c) + block[7] + 1518500249u;
            d = d << 5 | d >> 27;
            c += (d & a | d & b | a & b) + block[11] + 1518500249u;
            c = c << 9 | c >> 23;
            b += (c & d | c & a | d & a) + block[15] + 1518500249u;
            b = b << 13 | b >> 19;

            // Round three uses XOR, its own constant, rotations 3, 9, 11 and 15, and word order 0,
            // 8, 4, 12, 2, 10, 6, 14, 1, 9, 5, 13, 3, 11, 7, 15.
            a += (b ^ c ^ d) + block[0] + 1859775393u;
            a = a << 3 | a >> 29;
            d += (a ^ b ^ c) + block[8] + 1859775393u;
            d = d << 9 | d >> 23;
            c += (d ^ a ^ b) + block[4] + 1859775393u;
            c = c << 11 | c >> 21;
            b += (c ^ d ^ a) + block[12] + 1859775393u;
            b = b << 15 | b >> 17;
            a += (b ^ c ^ d) + block[2] + 1859775393u;
            a = a << 3 | a >> 29;
            d += (a ^ b ^ c) + block[10] + 1859775393u;
            d = d << 9 | d >> 23;
            c += (d ^ a ^ b) + block[6] + 1859775393u;
            c = c << 11 | c >> 21;
            b += (c ^ d ^ a) + block[14] + 1859775393u;
            b = b << 15 | b >> 17;
            a += (b ^ c ^ d) + block[1] + 1859775393u;
            a = a << 3 | a >> 29;
            d += (a ^ b ^ c) + block[9] + 1859775393u;
            d = d << 9 | d >> 23;
            c += (d ^ a ^ b) + block[5] + 1859775393u;
            c = c << 11 | c >> 21;
            b += (c ^ d ^ a) + block[13] + 1859775393u;
            b = b << 15 | b >> 17;
            a += (b ^ c ^ d) + block[3] + 1859775393u;
            a = a << 3 | a >> 29;
            d += (a ^ b ^ c) + block[11] + 1859775393u;
            d = d << 9 | d >> 23;
            c += (d ^ a ^ b) + block[7] + 1859775393u;
            c = c << 11 | c >> 21;
            b += (c ^ d ^ a) + block[15] + 1859775393u;
            b = b << 15 | b >> 17;

            // Adding the round results to the prior chaining values, wrapping at 2^32, carries
            // state from block to block.
            state.words[0] += a;
            state.words[1] += b;
            state.words[2] += c;
            state.words[3] += d;
            state.count = 0;
        }

        [System.Security.SecuritySafeCritical]
        internal static string ConcatPair<T0, T1>(T0 first, T1 second, short key1, short key2) where T0 : class where T1 : class {
            // Any pair whose XOR is 47, such as 40 and 7, passes; any other pair yields null.
            if ((key1 ^ key2) != 47) {
                return null;
            }
            return string.Concat((string)(object)first, (string)(object)second);
        }

        [System.Security.SecuritySafeCritical]
        internal static void WriteToStream<T0>(T0 stream, byte[] buffer, int offset, int count, short key1, char key2) where T0 : Stream {
            // Nothing is written when the keys do not XOR to 50.
            if ((key2 ^ key1) == 50) {
                stream.Write(buffer, offset, count);
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static int GetCertificateVersion<T0>(T0 certificate, short key1, short key2) where T0 : X509Certificate2 {
            // With keys that do not XOR to 41, 15 is returned in place of the version.
            if ((key2 ^ key1) == 41) {
                return certificate.Version;
            }
            return 15;
        }

        [System.Security.SecuritySafeCritical]
        internal static long IntPtrToLong(ref IntPtr handle, char key1, int key2) {
            // When the keys do not XOR to 23, 10 is returned and the handle is not read.
            if ((key2 ^ key1) == 23) {
                return handle.ToInt64();
            }
            return 10L;
        }

        /// <summary>
        /// Holds an offset, two lengths and two flags with no logic; a new instance has every field
        /// at zero or false.
        /// </summary>
        internal sealed class BlockState
        {
            internal int Offset;
            internal ulong Length;
            internal ulong Capacity;
            internal bool IsFinal;
            internal bool IsOpen;

            internal BlockState() {
            }
        }
    }
}
