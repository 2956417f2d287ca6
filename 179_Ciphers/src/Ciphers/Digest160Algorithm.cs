/*
 * Computes a 160-bit digest as a HashAlgorithm, running 64-byte blocks through an 80-word schedule
 * and four 20-step rounds. HashCore buffers input in state.Buffer, keeps a 64-bit bit count split
 * across Offset (low word) and Length (high word), and calls ProcessBlock each time the buffer
 * fills. HashFinal pads through PadMessage, then writes the five chaining words in state.Keys out
 * big-endian. Initialize loads the starting chaining words and clears the counters, and it must
 * run before hashing a new message, because HashFinal only pads once until Finished is cleared.
 */
using System;
using System.Security.Cryptography;

namespace Ciphers {
    internal sealed class Digest160Algorithm : HashAlgorithm {
        /// <summary>
        /// Each 20-step round of ProcessBlock adds one of these four constants, in order.
        /// </summary>
        private static readonly uint[] RoundConstants = new uint[] { 1518500249U, 1859775393U, 2400959708U, 3395469782U };

        private SettingsForm.CipherState state;

        public Digest160Algorithm()
        {
            // Allocates fresh arrays for this instance: Keys has 20 slots but only the first five
            // are read, Buffer holds one 64-byte block, and Schedule holds the 80 expanded words.
            uint[] texArray = new uint[20];
            state.Keys = texArray;
            int length2 = 0;
            state.Rounds = length2;
            byte[] buffer3 = new byte[64];
            state.Buffer = buffer3;
            uint num3 = 0;
            state.Length = num3;
            uint num4 = 0;
            state.Offset = num4;
            bool flag5 = false;
            state.Finished = flag5;
            Array array6 = new uint[80];
            state.Schedule = array6 as uint[];
            this.HashSizeValue = 160;
            try {
                Sha224Core.InitializeHash<HashAlgorithm>(this, '\u038a', 1004);
            }
            catch (Exception) {
            }
        }
    
        /// <summary>
        /// Copies every array element by element into the new instance's own arrays, so hashing
        /// with the clone does not disturb this instance's buffered bytes, counters or chaining
        /// words.
        /// </summary>
        public object Clone() {
            Digest160Algorithm copy = new Digest160Algorithm();
            for (int i = 0; i < 20; i++) {
                copy.state.Keys[i] = this.state.Keys[i];
            }
            copy.state.Rounds = this.state.Rounds;
            for (int i = 0; i < this.state.Buffer.Length; i++) {
                copy.state.Buffer[i] = this.state.Buffer[i];
            }
            copy.state.Length = this.state.Length;
            copy.state.Offset = this.state.Offset;
            copy.state.Finished = this.state.Finished;
            for (int i = 0; i < this.state.Schedule.Length; i++) {
                copy.state.Schedule[i] = this.state.Schedule[i];
            }
            return copy;
        }
    
        public override void Initialize() {
            this.state.Offset = (uint)0;
            this.state.Length = (uint)0;
            this.state.Rounds = 0;
            // These five values are the chaining words that every message starts from.
            this.state.Keys[0] = 1732584193U;
            this.state.Keys[1] = 4023233417U;
            this.state.Keys[2] = 2562383102U;
            this.state.Keys[3] = 271733878U;
            this.state.Keys[4] = 3285377520U;
            this.state.Finished = false;
        }
    
        /// <summary>
        /// Finished stops a second call from padding again. Later calls return the same digest
        /// until Initialize clears the flag. The buffer is zeroed after padding.
        /// </summary>
        protected override byte[] HashFinal() {
            if (!this.state.Finished) {
                this.PadMessage();
                for (int i = 0; i < 64; i++) {
                    this.state.Buffer[i] = 0;
                }
                this.state.Offset = (uint)0;
                this.state.Length = (uint)0;
                this.state.Finished = true;
            }
            this.HashValue = new byte[20];
            for (int i = 0; i < 20; i++) {
                // Big-endian output: byte i takes word i>>2 shifted so that byte 0 of each word is
                // its top byte. For example, i=5 gives Keys[1] >> 16.
                this.HashValue[i] = (byte)(this.state.Keys[i >> 2] >> (8 * (3 - (i & 3))));
            }
            return this.HashValue;
        }
    
        protected override void HashCore(byte[] data, int offset, int count) {
            if (data == null) {
                throw new ArgumentNullException();
            }
            while (count > 0) {
                // chunk is how many bytes this pass copies. The loop needs it to be no more than
                // 64 - Rounds, so that Rounds reaches exactly 64 and the full-block check below
                // triggers.
                int chunk = ReflectionHelper.MinOf(count, 64 - this.state.Rounds, 544, 595);
                ObjectHelpers.CopyArray(data, offset, this.state.Buffer, this.state.Rounds, chunk);
                offset += chunk;
                count -= chunk;
                this.state.Rounds += chunk;
                // Adds the chunk in bits and carries into Length on wraparound. For example,
                // Offset 0xFFFFFFF8 plus 8 bits wraps to 0, which is below the old value, so
                // Length goes up by one.
                uint bitCount = this.state.Offset + (uint)(chunk * 8);
                if (bitCount < this.state.Offset) {
                    this.state.Length++;
                }
                this.state.Offset = bitCount;
                if (this.state.Rounds == 64) {
                    this.ProcessBlock();
                }
            }
        }

        /// <summary>
        /// Loads the buffer as sixteen big-endian words and expands them to 80. It then runs 80
        /// steps over working words t4, t5, t2, t3, t6 and adds the results back into Keys.
        /// </summary>
        private void ProcessBlock() {
            uint t1; uint t2; uint t3; uint t4; uint t5; uint t6;
            int i;
            for (i = 0; i < 16; i++) {
                this.state.Schedule[i] = (uint)(this.state.Buffer[i * 4] << 24 & 4278190080L);
                this.state.Schedule[i] |= (uint)this.state.Buffer[i * 4 + 1] << 16 & 16711680U;
                this.state.Schedule[i] |= (uint)this.state.Buffer[i * 4 + 2] << 8 & 65280U;
                this.state.Schedule[i] |= this.state.Buffer[i * 4 + 3] & 255U;
            }
            // Each new word is the XOR of the words 3, 8, 14 and 16 places back, rotated left by
            // one bit.
            for (i = 16; i < 80; i++) {
                t1 = this.state.Schedule[i - 3] ^ this.state.Schedule[i - 8] ^ this.state.Schedule[i - 14] ^ this.state.Schedule[i - 16];
                this.state.Schedule[i] = (t1 << 1) | (t1 >> 31);
            }
            t4 = this.state.Keys[0];
            t5 = this.state.Keys[1];
            t2 = this.state.Keys[2];
            t3 = this.state.Keys[3];
            t6 = this.state.Keys[4];

            // Each step rotates t4 left by 5 and adds the round function of t5, t2 and t3, plus
            // t6, the schedule word and the constant. The words then shift down, with t5 rotated
            // left by 30. Round one uses the choose function, rounds two and four use parity, and
            // round three uses majority.
            for (i = 0; i < 20; i++) {
                t1 = ((t4 << 5) | (t4 >> 27)) + ((t5 & t2) | (~t5 & t3)) + t6 + this.state.Schedule[i] + RoundConstants[0];
                t6 = t3;
                t3 = t2;
                t2 = (t5 << 30) | (t5 >> 2);
                t5 = t4;
                t4 = t1;
            }
            for (i = 20; i < 40; i++) {
                t1 = ((t4 << 5) | (t4 >> 27)) + (t5 ^ t2 ^ t3) + t6 + this.state.Schedule[i] + RoundConstants[1];
                t6 = t3;
                t3 = t2;
                t2 = (t5 << 30) | (t5 >> 2);
                t5 = t4;
                t4 = t1;
            }
            for (i = 40; i < 60; i++) {
                t1 = ((t4 << 5) | (t4 >> 27)) + ((t5 & t2) | (t5 & t3) | (t2 & t3)) + t6 + this.state.Schedule[i] + RoundConstants[2];
                t6 = t3;
                t3 = t2;
                t2 = (t5 << 30) | (t5 >> 2);
                t5 = t4;
                t4 = t1;
            }
            for (i = 60; i < 80; i++) {
                t1 = ((t4 << 5) | (t4 >> 27)) + (t5 ^ t2 ^ t3) + t6 + this.state.Schedule[i] + RoundConstants[3];
                t6 = t3;
                t3 = t2;
                t2 = (t5 << 30) | (t5 >> 2);
                t5 = t4;
                t4 = t1;
            }
            this.state.Keys[0] += t4;
            this.state.Keys[1] += t5;
            this.state.Keys[2] += t2;
            this.state.Keys[3] += t3;
            this.state.Keys[4] += t6;
            // Resetting the fill count makes the next bytes land at the start of the buffer.
            this.state.Rounds = 0;
        }
    
        private void PadMessage() {
            // Up to 55 buffered bytes leave room for the 0x80 marker and the 8-byte length in this
            // block. Otherwise the marker goes in, the block is zero-filled and processed, and a
            // second block carries the length.
            if (this.state.Rounds <= 55) {
                this.state.Buffer[this.state.Rounds++] = 128;
                while (this.state.Rounds < 56) {
                    this.state.Buffer[this.state.Rounds++] = 0;
                }
            }
            else {
                this.state.Buffer[this.state.Rounds++] = 128;
                while (this.state.Rounds < 64) {
                    this.state.Buffer[this.state.Rounds++] = 0;
                }
                this.ProcessBlock();
                // ProcessBlock reset Rounds to 0, so this zero-fills bytes 0 to 55 of the extra
                // block.
                while (this.state.Rounds < 56) {
                    this.state.Buffer[this.state.Rounds++] = 0;
                }
            }
            // The message length in bits is stored big-endian in the last eight bytes, with the
            // Length high word first and then Offset.
            this.state.Buffer[56] = (byte)(this.state.Length >> 24);
            this.state.Buffer[57] = (byte)(this.state.Length >> 16);
            this.state.Buffer[58] = (byte)(this.state.Length >> 8);
            this.state.Buffer[59] = (byte)this.state.Length;
            this.state.Buffer[60] = (byte)(this.state.Offset >> 24);
            this.state.Buffer[61] = (byte)(this.state.Offset >> 16);
            this.state.Buffer[62] = (byte)(this.state.Offset >> 8);
            this.state.Buffer[63] = (byte)this.state.Offset;
            this.ProcessBlock();
        }
    }
}
