/*
 * Computes SHA-256 and SHA-224 digests as HashAlgorithm subclasses. HashCore fills a 64-byte
 * buffer and compresses each full block into eight 32-bit state words, while keeping a 64-bit bit
 * count in two halves. HashFinal pads the tail with that length, compresses it, and writes out the
 * state big-endian, truncated to HashSizeValue bits. Sha224Digest changes only the starting state
 * and the output size. Two static helpers on it start or stop a timer, or read text box lines,
 * when a char and int pair matches.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Codec {
    internal class Sha256Digest : HashAlgorithm {
        public static uint[] RoundConstants;

        /// <summary>
        /// Eight chaining words. ProcessBlock adds each block's result into them, and HashFinal
        /// writes them out.
        /// </summary>
        protected uint[] hashState;

        /// <summary>
        /// Low 32 bits of the message length in bits. highBitCount takes the carry when this wraps
        /// to zero.
        /// </summary>
        private uint lowBitCount;

        /// <summary>
        /// Set when the full 64-bit count wraps. HashCore then stops taking input.
        /// </summary>
        private bool overflow;

        private int bufferCount;

        private byte[] buffer;

        private uint highBitCount;

        /// <summary>
        /// Makes HashFinal pad only once. Later calls re-emit the same state until Initialize
        /// clears the flag.
        /// </summary>
        private bool finalized;

        public Sha256Digest() {
            hashState = new uint[8];
            bufferCount = 0;
            buffer = new byte[64];
            highBitCount = 0u;
            this.lowBitCount = 0u;
            finalized = false;
            overflow = false;
            HashSizeValue = 256;
            // Any exception thrown by this call is discarded, so construction always completes.
            try {
                Hash256Variant.RunHashRounds<HashAlgorithm>(this, 'ϰ', 'Ϊ');
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Copies the chaining words, partial block, counts and flags into target, whose arrays
        /// must already match in size. The copy can then continue the same message on its own.
        /// </summary>
        protected void CopyStateTo(Sha256Digest target) {
            for (int c = 0; c < hashState.Length; c++) {
                target.hashState[c] = hashState[c];
            }
            target.bufferCount = bufferCount;
            for (int c = 0; c < buffer.Length; c++) {
                target.buffer[c] = buffer[c];
            }
            target.highBitCount = highBitCount;
            target.lowBitCount = this.lowBitCount;
            target.finalized = finalized;
            target.overflow = overflow;
        }

        public virtual object Clone() {
            Sha256Digest copy = new Sha256Digest();
            this.CopyStateTo(copy);
            return copy;
        }

        /// <summary>
        /// Clears counts and flags and loads the starting chaining words. Old buffer bytes are left
        /// in place, but bufferCount is reset to 0.
        /// </summary>
        public override void Initialize() {
            this.lowBitCount = 0u;
            highBitCount = 0u;
            bufferCount = 0;
            hashState[0] = 1779033703u;
            hashState[1] = 3144134277u;
            hashState[2] = 1013904242u;
            hashState[3] = 2773480762u;
            hashState[4] = 1359893119u;
            hashState[5] = 2600822924u;
            hashState[6] = 528734635u;
            hashState[7] = 1541459225u;
            finalized = false;
            overflow = false;
        }

        /// <summary>
        /// C# masks uint shift counts to five bits, so 32 - bits acts as the complementary left
        /// shift. Callers pass only 2 to 25.
        /// </summary>
        private uint RotateRight(uint value, int bits) {
            return value >> (bits & 31) | value << 32 - bits;
        }

        protected override byte[] HashFinal() {
            if (!finalized) {
                this.PadMessage();
                for (int b = 0; b < buffer.Length; b++) {
                    buffer[b] = 0;
                }
                // Clears the buffered tail and counts once padding has used them.
                this.lowBitCount = 0u;
                highBitCount = 0u;
                finalized = true;
            }
            HashValue = new byte[HashSizeValue / 8];
            for (int b = 0; b < HashValue.Length; b++) {
                // Writes the words big-endian. For b = 5 the word is 5 >> 2 = 1 and the shift is
                // ((3 - 5) & 3) << 3 = 16, giving the second-highest byte of hashState[1]. For 224
                // bits only 28 bytes, the first seven words, are written.
                HashValue[b] = (byte)(hashState[b >> 2] >> ((3 - b & 3) << 3));
            }
            return HashValue;
        }

        protected override void HashCore(byte[] array, int offset, int length) {
            if (array == null) {
                throw new ArgumentNullException(StringResolver.Decode(8, typeof(Sha512Hasher), 2007795612, null));
            }
            // Once overflow is set the loop ends without consuming the rest, so input beyond 2^64
            // bits is dropped.
            while (length > 0 && !overflow) {
                length--;
                buffer[bufferCount++] = array[offset++];
                this.lowBitCount += 8u;
                // A wrap to zero after adding 8 means the low word overflowed, so the carry goes
                // into highBitCount.
                if (this.lowBitCount == 0u) {
                    highBitCount++;
                    if (highBitCount == 0u) {
                        overflow = true;
                    }
                }
                // A full block is compressed at once, which leaves bufferCount at 0 for the next
                // byte.
                if (bufferCount == 64) {
                    this.ProcessBlock();
                }
            }
        }

        private void ProcessBlock() {
            // Builds the 64-word schedule. The first 16 words are the block read big-endian, and
            // the rest are expanded from earlier words.
            uint[] w = new uint[64];
            for (int t = 0; t < 16; t++) {
                w[t] = (uint)(buffer[t * 4] << 24 & 4278190080L);
                w[t] |= (uint)buffer[t * 4 + 1] << 16 & 16711680u;
                w[t] |= (uint)buffer[t * 4 + 2] << 8 & 65280u;
                w[t] |= buffer[t * 4 + 3] & 255u;
            }
            for (int t = 16; t < 64; t++) {
                uint s0 = RotateRight(w[t - 15], 7) ^ RotateRight(w[t - 15], 18) ^ w[t - 15] >> 3;
                uint s1 = RotateRight(w[t - 2], 17) ^ RotateRight(w[t - 2], 19) ^ w[t - 2] >> 10;
                w[t] = w[t - 16] + s0 + w[t - 7] + s1;
            }
            uint a = hashState[0];
            uint b = hashState[1];
            uint c = hashState[2];
            uint d = hashState[3];
            uint e = hashState[4];
            uint f = hashState[5];
            uint g = hashState[6];
            uint h = hashState[7];
            // Each round shifts the working variables down one place, with a and e taking the
            // newly mixed values.
            for (int t = 0; t < 64; t++) {
                uint sigma0 = RotateRight(a, 2) ^ RotateRight(a, 13) ^ RotateRight(a, 22);
                uint majority = a & b ^ a & c ^ b & c;
                uint temp2 = sigma0 + majority;
                uint sigma1 = RotateRight(e, 6) ^ RotateRight(e, 11) ^ RotateRight(e, 25);
                uint choice = e & f ^ ~e & g;
                uint temp1 = h + sigma1 + choice + RoundConstants[t] + w[t];
                h = g;
                g = f;
                f = e;
                e = d + temp1;
                d = c;
                c = b;
                b = a;
                a = temp1 + temp2;
            }
            // Adding the round output back into the chaining words, with uint wraparound, makes
            // each block's result depend on the prior state.
            hashState[0] += a;
            hashState[1] += b;
            hashState[2] += c;
            hashState[3] += d;
            hashState[4] += e;
            hashState[5] += f;
            hashState[6] += g;
            hashState[7] += h;
            bufferCount = 0;
        }

        /// <summary>
        /// Appends 0x80, then zeros, then the 64-bit bit count. With 55 or fewer buffered bytes
        /// this fits in one block. Otherwise, with bufferCount 60 for example, 0x80 goes at 60 and
        /// zeros fill 61 to 63. That block is compressed, and a second block of zeros plus the
        /// length follows.
        /// </summary>
        private void PadMessage() {
            if (bufferCount <= 55) {
                buffer[bufferCount++] = 128;
                while (bufferCount < 56) {
                    buffer[bufferCount++] = 0;
                }
            } else {
                buffer[bufferCount++] = 128;
                while (bufferCount < 64) {
                    buffer[bufferCount++] = 0;
                }
                this.ProcessBlock();
                while (bufferCount < 56) {
                    buffer[bufferCount++] = 0;
                }
            }
            // The length counts message bits before padding, because the padding bytes never
            // advance the counts. It is written big-endian, high word first.
            buffer[56] = (byte)(highBitCount >> 24);
            buffer[57] = (byte)(highBitCount >> 16);
            buffer[58] = (byte)(highBitCount >> 8);
            buffer[59] = (byte)highBitCount;
            buffer[60] = (byte)(this.lowBitCount >> 24);
            buffer[61] = (byte)(this.lowBitCount >> 16);
            buffer[62] = (byte)(this.lowBitCount >> 8);
            buffer[63] = (byte)this.lowBitCount;
            this.ProcessBlock();
        }

        /// <summary>
        /// Calls RegisterResourceResolver before the round constant table is assigned.
        /// </summary>
        static Sha256Digest() {
            PacketCodec.RegisterResourceResolver();
            RoundConstants = new uint[] { 1116352408u, 1899447441u, 3049323471u, 3921009573u, 961987163u, 1508970993u, 2453635748u, 2870763221u, 3624381080u, 310598401u, 607225278u, 1426881987u, 1925078388u, 2162078206u, 2614888103u, 3248222580u, 3835390401u, 4022224774u, 264347078u, 604807628u, 770255983u, 1249150122u, 1555081692u, 1996064986u, 2554220882u, 2821834349u, 2952996808u, 3210313671u, 3336571891u, 3584528711u, 113926993u, 338241895u, 666307205u, 773529912u, 1294757372u, 1396182291u, 1695183700u, 1986661051u, 2177026350u, 2456956037u, 2730485921u, 2820302411u, 3259730800u, 3345764771u, 3516065817u, 3600352804u, 4094571909u, 275423344u, 430227734u, 506948616u, 659060556u, 883997877u, 958139571u, 1322822218u, 1537002063u, 1747873779u, 1955562222u, 2024104815u, 2227730452u, 2361852424u, 2428436474u, 2756734187u, 3204031479u, 3329325298u };
        }
    }

    /// <summary>
    /// Reuses the whole 256-bit pipeline. Only the starting words in Initialize and the 224-bit
    /// output size differ.
    /// </summary>
    internal sealed class Sha224Digest : Sha256Digest {
        public Sha224Digest() {
            HashSizeValue = 224;
            try {
                Hash256Variant.RunHashRounds<HashAlgorithm>(this, '̟', 'ͅ');
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Overridden so the copy keeps this type, with its output size and Initialize behavior.
        /// </summary>
        public override object Clone() {
            Sha224Digest copy = new Sha224Digest();
            this.CopyStateTo(copy);
            return copy;
        }

        public override void Initialize() {
            // The base call resets counts and flags, then all eight words are replaced.
            base.Initialize();
            hashState[0] = 3238371032u;
            hashState[1] = 914150663u;
            hashState[2] = 812702999u;
            hashState[3] = 4144912697u;
            hashState[4] = 4290775857u;
            hashState[5] = 1750603025u;
            hashState[6] = 1694076839u;
            hashState[7] = 3204075428u;
        }

        static Sha224Digest() {
            PacketCodec.RegisterResourceResolver();
        }

        internal static void PulseTimer<T0>(T0 timer, char c, int e) where T0 : System.Timers.Timer {
            // Starts the timer when e ^ c is 121 and stops it when that value is 122; any other
            // value does nothing. For example, c = 'y' (121) with e = 0 starts the timer.
            switch ((e ^ c) - 121) {
                case 0:
                    timer.Start();
                    break;
                case 1:
                    timer.Stop();
                    break;
            }
        }

        internal static string[] GetLines<T0>(T0 textBox, short c, char e) where T0 : TextBoxBase {
            // Lines are returned only when e ^ c equals 62. Any other pair yields null.
            if ((e ^ c) - 62 == 0) {
                return textBox.Lines;
            }
            return null;
        }
    }
}
