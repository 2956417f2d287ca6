/*
 * Computes a 128-bit digest through the HashAlgorithm pipeline. HashCore collects input into
 * 64-byte blocks and keeps the total length in bits across two words. It passes each full block to
 * ProcessBlock, which mixes the block into four state words. HashFinal pads the message, appends
 * the little-endian bit count and returns the state as sixteen little-endian bytes. Initialize
 * must load the state and counters before any data is hashed, because HashCore and HashFinal build
 * on whatever the fields already hold.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.ServiceProcess;

namespace Ciphers
{
    internal sealed class BlockHashAlgorithm : HashAlgorithm
    {
        /// <summary>
        /// Chaining words: each processed block adds its mixed result into them, and HashFinal
        /// outputs them.
        /// </summary>
        private uint[] state = new uint[0x04];
        /// <summary>
        /// Message length in bits as one 64-bit value, with the low word in count[0] and the high
        /// word in count[1].
        /// </summary>
        private uint[] count = new uint[0x02];
        /// <summary>
        /// Bytes of the current partial block; how full it is comes from count[0] and is not stored
        /// separately.
        /// </summary>
        private byte[] buffer = new byte[0x40];

        public BlockHashAlgorithm()
        {
            // Matches the sixteen bytes that HashFinal produces from the four state words.
            HashSizeValue = 128;
            try
            {
                Sha224Core.InitializeHash<HashAlgorithm>(this, 'ǫ', 397);
            }
            catch (Exception)
            {
            }
        }

        [SecuritySafeCritical]
        static BlockHashAlgorithm()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [SecuritySafeCritical]
        internal static AppDomain ResolveAppDomain(short a, char b)
        {
            return AppDomain.CurrentDomain;
        }

        /// <summary>
        /// Copies state, count and buffer element by element into the new object's own arrays, so
        /// hashing can go on from the same point in both objects without one affecting the other.
        /// </summary>
        public object CloneHasher()
        {
            BlockHashAlgorithm clone = new BlockHashAlgorithm();
            for (int i = 0; i < state.Length; i++)
            {
                clone.state[i] = state[i];
            }
            for (int i = 0; i < count.Length; i++)
            {
                clone.count[i] = count[i];
            }
            for (int i = 0; i < buffer.Length; i++)
            {
                clone.buffer[i] = buffer[i];
            }
            return clone;
        }

        /// <summary>
        /// Bytes left in the buffer from an earlier message never reach ProcessBlock, because the
        /// buffer is only processed once it has been refilled to 64 bytes.
        /// </summary>
        public override void Initialize()
        {
            count[0] = count[1] = 0u;
            state[0] = 0x67452301u;
            state[1] = 0xEFCDAB89u;
            state[2] = 0x98BADCFEu;
            state[3] = 0x10325476u;
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = 0;
            }
        }

        protected override void HashCore(byte[] input, int offset, int length)
        {
            // Bytes already waiting in the buffer: the bit count divided by 8, modulo 64.
            int index = (int)count[0] >> 3 & 63;
            count[0] += (uint)(length << 3);
            if (count[0] < (uint)(length << 3))
            {
                count[1]++;
            }
            count[1] += (uint)(length >> 29);

            // Example: 10 bytes are buffered and 60 arrive, so partLength is 54. Those 54 bytes
            // complete the buffer, which is processed. The loop doesn't run because 54 + 63 ≥ 60,
            // and the last 6 bytes go to buffer[0].
            int partLength = 64 - index;
            int position;
            if (length >= partLength)
            {
                GeneralHelpers.CopyArray(input, offset, buffer, index, partLength);
                ProcessBlock(buffer);
                byte[] block = new byte[64];
                // Processes whole 64-byte blocks through a scratch array and stops when fewer than
                // 64 input bytes remain.
                for (position = partLength; position + 63 < length; position += 64)
                {
                    GeneralHelpers.CopyArray(input, position + offset, block, 0, block.Length);
                    ProcessBlock(block);
                }
                index = 0;
            }
            else
            {
                position = 0;
            }
            // Stores the leftover tail, which may be zero bytes long, for the next call or for
            // HashFinal.
            GeneralHelpers.CopyArray(input, offset + position, buffer, index, length - position);
        }

        protected override byte[] HashFinal()
        {
            // The length is captured before padding, because the padding goes through HashCore and
            // raises count.
            byte[] bits = Encode(count);
            uint index = count[0] >> 3 & 63u;
            // Pads until 56 bytes are buffered, leaving eight bytes for the length to finish a
            // block. Example: at index 60 the padding is 60 bytes, which reaches 120, and the
            // length makes 128, two whole blocks. At index 0 the padding is 56 bytes.
            uint padLength = index < 56u ? 56u - index : 120u - index;
            byte[] padding = new byte[padLength];
            // Only the top bit of the first pad byte is set.
            padding[0] = 128;
            for (int i = 1; i < padLength; i++)
            {
                padding[i] = 0;
            }
            HashCore(padding, 0, padding.Length);
            HashCore(bits, 0, bits.Length);
            // The padding and length end exactly on a block boundary, so by now every byte has
            // been processed into state.
            HashValue = Encode(state);
            return HashValue;
        }

        [SecuritySafeCritical]
        internal static ServiceControllerStatus QueryServiceStatus<T>(T a, char b, char c) where T : ServiceController
        {
            return a.Status;
        }

        [SecuritySafeCritical]
        internal static void FlushStream<T>(T a, short b, char c) where T : Stream
        {
            a.Flush();
        }

        /// <summary>
        /// Adds the round function result, a message word and a constant to a, rotates left by
        /// shift, then adds b. Shifts here run from 4 to 23, so 32 - shift stays valid.
        /// </summary>
        private static uint Step(uint mix, uint a, uint b, uint word, int shift, uint constant)
        {
            a += mix + word + constant;
            return (a << shift | a >> (32 - shift)) + b;
        }

        /// <summary>
        /// Splits the block into sixteen words and runs four rounds of sixteen steps, each round
        /// with its own boolean function, word order and rotation set. The working variables take
        /// turns as the target in the order a, d, c, b.
        /// </summary>
        private void ProcessBlock(byte[] block)
        {
            uint a = state[0];
            uint b = state[1];
            uint c = state[2];
            uint d = state[3];
            uint[] x = Decode(block);

            // Round one: b selects bitwise between c and d, and words are taken in order 0 to 15.
            a = Step(b & c | ~b & d, a, b, x[0], 7, 3614090360u);
            d = Step(a & b | ~a & c, d, a, x[1], 12, 3905402710u);
            c = Step(d & a | ~d & b, c, d, x[2], 17, 606105819u);
            b = Step(c & d | ~c & a, b, c, x[3], 22, 3250441966u);
            a = Step(b & c | ~b & d, a, b, x[4], 7, 4118548399u);
            d = Step(a & b | ~a & c, d, a, x[5], 12, 1200080426u);
            c = Step(d & a | ~d & b, c, d, x[6], 17, 2821735955u);
            b = Step(c & d | ~c & a, b, c, x[7], 22, 4249261313u);
            a = Step(b & c | ~b & d, a, b, x[8], 7, 1770035416u);
            d = Step(a & b | ~a & c, d, a, x[9], 12, 2336552879u);
            c = Step(d & a | ~d & b, c, d, x[10], 17, 4294925233u);
            b = Step(c & d | ~c & a, b, c, x[11], 22, 2304563134u);
            a = Step(b & c | ~b & d, a, b, x[12], 7, 1804603682u);
            d = Step(a & b | ~a & c, d, a, x[13], 12, 4254626195u);
            c = Step(d & a | ~d & b, c, d, x[14], 17, 2792965006u);
            b = Step(c & d | ~c & a, b, c, x[15], 22, 1236535329u);

            // Round two: d selects between b and c, and words are taken in steps of 5 starting
            // from 1.
            a = Step(b & d | c & ~d, a, b, x[1], 5, 4129170786u);
            d = Step(a & c | b & ~c, d, a, x[6], 9, 3225465664u);
            c = Step(d & b | a & ~b, c, d, x[11], 14, 643717713u);
            b = Step(c & a | d & ~a, b, c, x[0], 20, 3921069994u);
            a = Step(b & d | c & ~d, a, b, x[5], 5, 3593408605u);
            d = Step(a & c | b & ~c, d, a, x[10], 9, 38016083u);
            c = Step(d & b | a & ~b, c, d, x[15], 14, 3634488961u);
            b = Step(c & a | d & ~a, b, c, x[4], 20, 3889429448u);
            a = Step(b & d | c & ~d, a, b, x[9], 5, 568446438u);
            d = Step(a & c | b & ~c, d, a, x[14], 9, 3275163606u);
            c = Step(d & b | a & ~b, c, d, x[3], 14, 4107603335u);
            b = Step(c & a | d & ~a, b, c, x[8], 20, 1163531501u);
            a = Step(b & d | c & ~d, a, b, x[13], 5, 2850285829u);
            d = Step(a & c | b & ~c, d, a, x[2], 9, 4243563512u);
            c = Step(d & b | a & ~b, c, d, x[7], 14, 1735328473u);
            b = Step(c & a | d & ~a, b, c, x[12], 20, 2368359562u);

            // Round three: three-way XOR, with words taken in steps of 3 starting from 5.
            a = Step(b ^ c ^ d, a, b, x[5], 4, 4294588738u);
            d = Step(a ^ b ^ c, d, a, x[8], 11, 2272392833u);
            c = Step(d ^ a ^ b, c, d, x[11], 16, 1839030562u);
            b = Step(c ^ d ^ a, b, c, x[14], 23, 4259657740u);
            a = Step(b ^ c ^ d, a, b, x[1], 4, 2763975236u);
            d = Step(a ^ b ^ c, d, a, x[4], 11, 1272893353u);
            c = Step(d ^ a ^ b, c, d, x[7], 16, 4139469664u);
            b = Step(c ^ d ^ a, b, c, x[10], 23, 3200236656u);
            a = Step(b ^ c ^ d, a, b, x[13], 4, 681279174u);
            d = Step(a ^ b ^ c, d, a, x[0], 11, 3936430074u);
            c = Step(d ^ a ^ b, c, d, x[3], 16, 3572445317u);
            b = Step(c ^ d ^ a, b, c, x[6], 23, 76029189u);
            a = Step(b ^ c ^ d, a, b, x[9], 4, 3654602809u);
            d = Step(a ^ b ^ c, d, a, x[12], 11, 3873151461u);
            c = Step(d ^ a ^ b, c, d, x[15], 16, 530742520u);
            b = Step(c ^ d ^ a, b, c, x[2], 23, 3299628645u);

            // Round four: c XOR (b OR NOT d), with words taken in steps of 7 starting from 0.
            a = Step(c ^ (b | ~d), a, b, x[0], 6, 4096336452u);
            d = Step(b ^ (a | ~c), d, a, x[7], 10, 1126891415u);
            c = Step(a ^ (d | ~b), c, d, x[14], 15, 2878612391u);
            b = Step(d ^ (c | ~a), b, c, x[5], 21, 4237533241u);
            a = Step(c ^ (b | ~d), a, b, x[12], 6, 1700485571u);
            d = Step(b ^ (a | ~c), d, a, x[3], 10, 2399980690u);
            c = Step(a ^ (d | ~b), c, d, x[10], 15, 4293915773u);
            b = Step(d ^ (c | ~a), b, c, x[1], 21, 2240044497u);
            a = Step(c ^ (b | ~d), a, b, x[8], 6, 1873313359u);
            d = Step(b ^ (a | ~c), d, a, x[15], 10, 4264355552u);
            c = Step(a ^ (d | ~b), c, d, x[6], 15, 2734768916u);
            b = Step(d ^ (c | ~a), b, c, x[13], 21, 1309151649u);
            a = Step(c ^ (b | ~d), a, b, x[4], 6, 4149444226u);
            d = Step(b ^ (a | ~c), d, a, x[11], 10, 3174756917u);
            c = Step(a ^ (d | ~b), c, d, x[2], 15, 718787259u);
            b = Step(d ^ (c | ~a), b, c, x[9], 21, 3951481745u);

            // Adds the block's result to the previous state instead of replacing it.
            state[0] += a;
            state[1] += b;
            state[2] += c;
            state[3] += d;
        }

        /// <summary>
        /// Writes each word least significant byte first, giving 8 bytes for count and 16 for
        /// state.
        /// </summary>
        private byte[] Encode(uint[] values)
        {
            byte[] output = new byte[values.Length * 4];
            int i = 0;
            int j = 0;
            while (j < output.Length)
            {
                output[j++] = (byte)values[i];
                output[j++] = (byte)(values[i] >> 8);
                output[j++] = (byte)(values[i] >> 16);
                output[j++] = (byte)(values[i] >> 24);
                i++;
            }
            return output;
        }

        /// <summary>
        /// Reads four bytes per word, least significant first, so a 64-byte block yields 16 words;
        /// bytes beyond a multiple of four are ignored.
        /// </summary>
        private uint[] Decode(byte[] input)
        {
            int length = input.Length / 4;
            uint[] output = new uint[length];
            int j = 0;
            for (int i = 0; i < length; i++)
            {
                output[i] = (uint)(input[j] | input[j + 1] << 8 | input[j + 2] << 16) | (uint)input[j + 3] << 24;
                j += 4;
            }
            return output;
        }
    }
}
