/*
 * Computes a 160-bit RIPEMD-160 digest as a HashAlgorithm subclass, so callers use the usual
 * ComputeHash or TransformBlock calls. Input bytes arrive through HashCore, which gathers them
 * into a 64-byte buffer and counts the total length. Each full buffer is turned into sixteen
 * little-endian words and passed to Compress. Compress runs two parallel 80-step lines over the
 * five chaining words and folds both results back into them. HashFinal pads the leftover bytes,
 * appends the bit length, compresses the last block or blocks, and writes the five words out
 * little-endian. Initialize must run before hashing so that the buffer, the counters and the
 * chaining words start from their fixed values.
 */
using System;
using System.Security.Cryptography;

namespace SapConnector
{
    /// <summary>
    /// All hashing state sits in mutable instance fields, so one instance should hash one message
    /// at a time; Duplicate gives an independent copy of a partial state.
    /// </summary>
    internal sealed class Ripemd160Hash : HashAlgorithm
    {
        /// <summary>
        /// Counts how many times the byte total in lengthLow has passed 2^32, so the two fields
        /// together hold a 64-bit byte count.
        /// </summary>
        private int lengthHigh = 0;
        /// <summary>
        /// Number of bytes now waiting in buffer, from 0 to 63; after HashCore returns it equals
        /// the byte total modulo 64.
        /// </summary>
        private int bufferOffset = 0;
        /// <summary>
        /// Holds one 64-byte message block until it is full and can be compressed.
        /// </summary>
        private byte[] buffer = new byte[64];
        /// <summary>
        /// The five 32-bit chaining words; Compress updates them and HashFinal serialises them into
        /// the 20-byte digest.
        /// </summary>
        private uint[] state = new uint[5];
        /// <summary>
        /// Byte total modulo 2^32, stored in a long so that the overflow test in HashCore can
        /// compute lengthLow + count without wrapping.
        /// </summary>
        private long lengthLow = 0L;

        /// <summary>
        /// Sets the reported size to 160 bits, which makes HashFinal allocate a 20-byte result,
        /// then loads the starting state; any exception thrown by Initialize is caught and
        /// discarded here, so construction itself does not throw.
        /// </summary>
        public Ripemd160Hash()
        {
            HashSizeValue = 160;
            try
            {
                Initialize();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns a new instance carrying this one's counters, buffered bytes and chaining words,
        /// so that hashing can continue on two branches from a common prefix. The arrays are copied
        /// element by element into the copy's own arrays, so later updates to either object do not
        /// affect the other.
        /// </summary>
        public object Duplicate()
        {
            Ripemd160Hash copy = new Ripemd160Hash();
            copy.lengthHigh = lengthHigh;
            copy.lengthLow = lengthLow;
            copy.bufferOffset = bufferOffset;
            int index = 0;
            for (; index < buffer.Length; index++)
            {
                copy.buffer[index] = buffer[index];
            }
            for (index = 0; index < state.Length; index++)
            {
                copy.state[index] = state[index];
            }
            return copy;
        }

        /// <summary>
        /// Resets the byte counters and the buffer position and loads the five fixed starting
        /// chaining words defined for this algorithm. Old bytes left in buffer are not cleared;
        /// they are overwritten before being read, because HashCore and HashFinal only read
        /// positions below the current offset.
        /// </summary>
        public override void Initialize()
        {
            bufferOffset = 0;
            lengthHigh = 0;
            lengthLow = 0L;
            state[0] = 1732584193u;
            state[1] = 4023233417u;
            state[2] = 2562383102u;
            state[3] = 271733878u;
            state[4] = 3285377520u;
        }

        /// <summary>
        /// Applies the final padding and length block, then emits the digest. The lengthLow &amp;
        /// 63 expression gives the number of buffered bytes; it stays correct after the wrap in
        /// HashCore because subtracting 2^32 leaves the value modulo 64 unchanged. The cast to int
        /// can turn negative above 2^31, but the masks still pick out the right low bits.
        /// </summary>
        protected override byte[] HashFinal()
        {
            // Built directly as words rather than padding the byte buffer: each byte is OR-ed into
            // its little-endian slot, so byte index 5 goes to word 1 at bit shift 8.
            uint[] array = new uint[16];
            int index;
            for (index = 0; index < ((int)lengthLow & 63); index++)
            {
                array[index >> 2] |= (buffer[index] & 255u) << 8 * (index & 0x3);
            }
            // Places the 0x80 terminator byte right after the data: bit 7 of the byte at position
            // lengthLow & 63. With 10 bytes buffered, this sets bit 23 of word 2.
            array[(int)lengthLow >> 2 & 0xF] |= 1u << 8 * ((int)lengthLow & 0x3) + 7;
            // Words 14 and 15 must hold the 8-byte length. When more than 55 bytes are buffered,
            // the terminator already reaches into that area, so the block is compressed as it is
            // and the length goes into a fresh zeroed block. With 55 bytes buffered, the
            // terminator sits at byte 55 and the length still fits.
            if (((int)lengthLow & 63) > 55)
            {
                Compress(array);
                array = new uint[16];
            }
            // Low 32 bits of the message length in bits, that is the byte count times 8 with
            // overflow dropped.
            array[14] = (uint)((int)lengthLow << 3);
            // High 32 bits of the bit length: the top three bits of lengthLow that the multiply by
            // 8 pushed out, plus lengthHigh times 8. A total of 2^32 + 1 bytes gives word 15 = 8
            // and word 14 = 8.
            array[15] = ((uint)lengthLow >> 29) | ((uint)lengthHigh << 3);
            Compress(array);
            // The digest is the five chaining words in order, each written least significant byte
            // first, for 20 bytes in all.
            HashValue = new byte[HashSizeValue / 8];
            WriteWord(state[0], HashValue, 0);
            WriteWord(state[1], HashValue, 4);
            WriteWord(state[2], HashValue, 8);
            WriteWord(state[3], HashValue, 12);
            WriteWord(state[4], HashValue, 16);
            return HashValue;
        }

        /// <summary>
        /// Adds count bytes from data at offset to the running message. It first updates the 64-bit
        /// byte total, then fills and compresses whole 64-byte blocks, and keeps any remainder in
        /// buffer for the next call or for HashFinal.
        /// </summary>
        protected override void HashCore(byte[] data, int offset, int count)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Carries into lengthHigh when the 32-bit byte total would overflow. Only one carry is
            // applied per call, which is enough as long as count is below 2^32, as any int is.
            if (lengthLow + count > uint.MaxValue)
            {
                lengthHigh++;
                // Subtracting uint.MaxValue and then 1 removes exactly 2^32. For example lengthLow
                // = 2^32 - 10 and count = 20 gives lengthHigh + 1 and lengthLow = 10.
                lengthLow = lengthLow + count - uint.MaxValue - 1;
            }
            else
            {
                lengthLow += count;
            }
            // The loop runs while the input can fill the rest of the buffer. An exact fill is
            // processed at once, leaving bufferOffset at 0 rather than 64. Example: bufferOffset
            // 60 and count 10 copies 4 bytes, compresses, and leaves 6 bytes for the tail copy
            // below.
            while (count >= buffer.Length - bufferOffset)
            {
                // Copies only the bytes that complete the current block; once bufferOffset is 0,
                // later passes copy whole 64-byte blocks.
                Array.Copy(data, offset, buffer, bufferOffset, buffer.Length - bufferOffset);
                ProcessBuffer();
                // The amount taken is worked out again from bufferOffset, which is still the old
                // value here; it must therefore run before bufferOffset is set to 0 two lines
                // below.
                count -= buffer.Length - bufferOffset;
                offset += buffer.Length - bufferOffset;
                bufferOffset = 0;
            }
            // A leftover shorter than the free space is only buffered; it is compressed by a later
            // call or padded in HashFinal.
            if (count > 0)
            {
                Array.Copy(data, offset, buffer, bufferOffset, count);
                bufferOffset += count;
            }
        }

        /// <summary>
        /// Converts the full 64-byte buffer into sixteen little-endian 32-bit words and compresses
        /// them. It is only called when buffer holds a complete block.
        /// </summary>
        private void ProcessBuffer()
        {
            uint[] block = new uint[16];
            int position = 0;
            for (int index = 0; index < buffer.Length / 4; index++)
            {
                block[index] = ReadWord(buffer, position);
                position += 4;
            }
            // A new word array is allocated for each block, so the words never keep values from an
            // earlier block.
            Compress(block);
        }

        /// <summary>
        /// Processes one 16-word block into state. Two independent lines of 80 steps start from
        /// copies of the same chaining words. Each step helper returns the new value of its first
        /// argument and the rotated value of its third argument, which the caller stores back into
        /// those two variables. The roles then shift one place: the variable passed as e becomes
        /// the next step's a. Each line has its own order of message words and rotation amounts.
        /// Every step depends on the results of earlier steps, so the order of the calls cannot
        /// change.
        /// </summary>
        private void Compress(uint[] block)
        {
            // Working copies for the left line; state itself stays unchanged until the final
            // combination, which needs the original values.
            uint al = state[0];
            uint bl = state[1];
            uint cl = state[2];
            uint dl = state[3];
            uint el = state[4];
            // The right line starts from the same five values but evolves separately.
            uint ar = state[0];
            uint br = state[1];
            uint cr = state[2];
            uint dr = state[3];
            uint er = state[4];
            // Reused for every step result; each result is read at once into two working variables
            // before the next call replaces it.
            uint[] array = null;
            // Left line, steps 0 to 15: parity function, no added constant, message words in
            // natural order 0 to 15.
            array = LeftRound1(al, bl, cl, dl, el, block[0], 11u);
            al = array[0];
            cl = array[1];
            array = LeftRound1(el, al, bl, cl, dl, block[1], 14u);
            el = array[0];
            bl = array[1];
            array = LeftRound1(dl, el, al, bl, cl, block[2], 15u);
            dl = array[0];
            al = array[1];
            array = LeftRound1(cl, dl, el, al, bl, block[3], 12u);
            cl = array[0];
            el = array[1];
            array = LeftRound1(bl, cl, dl, el, al, block[4], 5u);
            bl = array[0];
            dl = array[1];
            array = LeftRound1(al, bl, cl, dl, el, block[5], 8u);
            al = array[0];
            cl = array[1];
            array = LeftRound1(el, al, bl, cl, dl, block[6], 7u);
            el = array[0];
            bl = array[1];
            array = LeftRound1(dl, el, al, bl, cl, block[7], 9u);
            dl = array[0];
            al = array[1];
            array = LeftRound1(cl, dl, el, al, bl, block[8], 11u);
            cl = array[0];
            el = array[1];
            array = LeftRound1(bl, cl, dl, el, al, block[9], 13u);
            bl = array[0];
            dl = array[1];
            array = LeftRound1(al, bl, cl, dl, el, block[10], 14u);
            al = array[0];
            cl = array[1];
            array = LeftRound1(el, al, bl, cl, dl, block[11], 15u);
            el = array[0];
            bl = array[1];
            array = LeftRound1(dl, el, al, bl, cl, block[12], 6u);
            dl = array[0];
            al = array[1];
            array = LeftRound1(cl, dl, el, al, bl, block[13], 7u);
            cl = array[0];
            el = array[1];
            array = LeftRound1(bl, cl, dl, el, al, block[14], 9u);
            bl = array[0];
            dl = array[1];
            array = LeftRound1(al, bl, cl, dl, el, block[15], 8u);
            al = array[0];
            cl = array[1];
            // Left line, steps 16 to 31: function F2 with its constant, in a permuted word order.
            array = LeftRound2(el, al, bl, cl, dl, block[7], 7u);
            el = array[0];
            bl = array[1];
            array = LeftRound2(dl, el, al, bl, cl, block[4], 6u);
            dl = array[0];
            al = array[1];
            array = LeftRound2(cl, dl, el, al, bl, block[13], 8u);
            cl = array[0];
            el = array[1];
            array = LeftRound2(bl, cl, dl, el, al, block[1], 13u);
            bl = array[0];
            dl = array[1];
            array = LeftRound2(al, bl, cl, dl, el, block[10], 11u);
            al = array[0];
            cl = array[1];
            array = LeftRound2(el, al, bl, cl, dl, block[6], 9u);
            el = array[0];
            bl = array[1];
            array = LeftRound2(dl, el, al, bl, cl, block[15], 7u);
            dl = array[0];
            al = array[1];
            array = LeftRound2(cl, dl, el, al, bl, block[3], 15u);
            cl = array[0];
            el = array[1];
            array = LeftRound2(bl, cl, dl, el, al, block[12], 7u);
            bl = array[0];
            dl = array[1];
            array = LeftRound2(al, bl, cl, dl, el, block[0], 12u);
            al = array[0];
            cl = array[1];
            array = LeftRound2(el, al, bl, cl, dl, block[9], 15u);
            el = array[0];
            bl = array[1];
            array = LeftRound2(dl, el, al, bl, cl, block[5], 9u);
            dl = array[0];
            al = array[1];
            array = LeftRound2(cl, dl, el, al, bl, block[2], 11u);
            cl = array[0];
            el = array[1];
            array = LeftRound2(bl, cl, dl, el, al, block[14], 7u);
            bl = array[0];
            dl = array[1];
            array = LeftRound2(al, bl, cl, dl, el, block[11], 13u);
            al = array[0];
            cl = array[1];
            array = LeftRound2(el, al, bl, cl, dl, block[8], 12u);
            el = array[0];
            bl = array[1];
            // Left line, steps 32 to 47: function F3 with its constant.
            array = LeftRound3(dl, el, al, bl, cl, block[3], 11u);
            dl = array[0];
            al = array[1];
            array = LeftRound3(cl, dl, el, al, bl, block[10], 13u);
            cl = array[0];
            el = array[1];
            array = LeftRound3(bl, cl, dl, el, al, block[14], 6u);
            bl = array[0];
            dl = array[1];
            array = LeftRound3(al, bl, cl, dl, el, block[4], 7u);
            al = array[0];
            cl = array[1];
            array = LeftRound3(el, al, bl, cl, dl, block[9], 14u);
            el = array[0];
            bl = array[1];
            array = LeftRound3(dl, el, al, bl, cl, block[15], 9u);
            dl = array[0];
            al = array[1];
            array = LeftRound3(cl, dl, el, al, bl, block[8], 13u);
            cl = array[0];
            el = array[1];
            array = LeftRound3(bl, cl, dl, el, al, block[1], 15u);
            bl = array[0];
            dl = array[1];
            array = LeftRound3(al, bl, cl, dl, el, block[2], 14u);
            al = array[0];
            cl = array[1];
            array = LeftRound3(el, al, bl, cl, dl, block[7], 8u);
            el = array[0];
            bl = array[1];
            array = LeftRound3(dl, el, al, bl, cl, block[0], 13u);
            dl = array[0];
            al = array[1];
            array = LeftRound3(cl, dl, el, al, bl, block[6], 6u);
            cl = array[0];
            el = array[1];
            array = LeftRound3(bl, cl, dl, el, al, block[13], 5u);
            bl = array[0];
            dl = array[1];
            array = LeftRound3(al, bl, cl, dl, el, block[11], 12u);
            al = array[0];
            cl = array[1];
            array = LeftRound3(el, al, bl, cl, dl, block[5], 7u);
            el = array[0];
            bl = array[1];
            array = LeftRound3(dl, el, al, bl, cl, block[12], 5u);
            dl = array[0];
            al = array[1];
            // Left line, steps 48 to 63: function F4 with its constant.
            array = LeftRound4(cl, dl, el, al, bl, block[1], 11u);
            cl = array[0];
            el = array[1];
            array = LeftRound4(bl, cl, dl, el, al, block[9], 12u);
            bl = array[0];
            dl = array[1];
            array = LeftRound4(al, bl, cl, dl, el, block[11], 14u);
            al = array[0];
            cl = array[1];
            array = LeftRound4(el, al, bl, cl, dl, block[10], 15u);
            el = array[0];
            bl = array[1];
            array = LeftRound4(dl, el, al, bl, cl, block[0], 14u);
            dl = array[0];
            al = array[1];
            array = LeftRound4(cl, dl, el, al, bl, block[8], 15u);
            cl = array[0];
            el = array[1];
            array = LeftRound4(bl, cl, dl, el, al, block[12], 9u);
            bl = array[0];
            dl = array[1];
            array = LeftRound4(al, bl, cl, dl, el, block[4], 8u);
            al = array[0];
            cl = array[1];
            array = LeftRound4(el, al, bl, cl, dl, block[13], 9u);
            el = array[0];
            bl = array[1];
            array = LeftRound4(dl, el, al, bl, cl, block[3], 14u);
            dl = array[0];
            al = array[1];
            array = LeftRound4(cl, dl, el, al, bl, block[7], 5u);
            cl = array[0];
            el = array[1];
            array = LeftRound4(bl, cl, dl, el, al, block[15], 6u);
            bl = array[0];
            dl = array[1];
            array = LeftRound4(al, bl, cl, dl, el, block[14], 8u);
            al = array[0];
            cl = array[1];
            array = LeftRound4(el, al, bl, cl, dl, block[5], 6u);
            el = array[0];
            bl = array[1];
            array = LeftRound4(dl, el, al, bl, cl, block[6], 5u);
            dl = array[0];
            al = array[1];
            array = LeftRound4(cl, dl, el, al, bl, block[2], 12u);
            cl = array[0];
            el = array[1];
            // Left line, steps 64 to 79: function F5 with its constant; the final left values are
            // in al through el after this block.
            array = LeftRound5(bl, cl, dl, el, al, block[4], 9u);
            bl = array[0];
            dl = array[1];
            array = LeftRound5(al, bl, cl, dl, el, block[0], 15u);
            al = array[0];
            cl = array[1];
            array = LeftRound5(el, al, bl, cl, dl, block[5], 5u);
            el = array[0];
            bl = array[1];
            array = LeftRound5(dl, el, al, bl, cl, block[9], 11u);
            dl = array[0];
            al = array[1];
            array = LeftRound5(cl, dl, el, al, bl, block[7], 6u);
            cl = array[0];
            el = array[1];
            array = LeftRound5(bl, cl, dl, el, al, block[12], 8u);
            bl = array[0];
            dl = array[1];
            array = LeftRound5(al, bl, cl, dl, el, block[2], 13u);
            al = array[0];
            cl = array[1];
            array = LeftRound5(el, al, bl, cl, dl, block[10], 12u);
            el = array[0];
            bl = array[1];
            array = LeftRound5(dl, el, al, bl, cl, block[14], 5u);
            dl = array[0];
            al = array[1];
            array = LeftRound5(cl, dl, el, al, bl, block[1], 12u);
            cl = array[0];
            el = array[1];
            array = LeftRound5(bl, cl, dl, el, al, block[3], 13u);
            bl = array[0];
            dl = array[1];
            array = LeftRound5(al, bl, cl, dl, el, block[8], 14u);
            al = array[0];
            cl = array[1];
            array = LeftRound5(el, al, bl, cl, dl, block[11], 11u);
            el = array[0];
            bl = array[1];
            array = LeftRound5(dl, el, al, bl, cl, block[6], 8u);
            dl = array[0];
            al = array[1];
            array = LeftRound5(cl, dl, el, al, bl, block[15], 5u);
            cl = array[0];
            el = array[1];
            array = LeftRound5(bl, cl, dl, el, al, block[13], 6u);
            bl = array[0];
            dl = array[1];
            // Right line, steps 0 to 15: uses the functions in reverse order, so it begins with
            // F5, and has its own constant and word order.
            array = RightRound1(ar, br, cr, dr, er, block[5], 8u);
            ar = array[0];
            cr = array[1];
            array = RightRound1(er, ar, br, cr, dr, block[14], 9u);
            er = array[0];
            br = array[1];
            array = RightRound1(dr, er, ar, br, cr, block[7], 9u);
            dr = array[0];
            ar = array[1];
            array = RightRound1(cr, dr, er, ar, br, block[0], 11u);
            cr = array[0];
            er = array[1];
            array = RightRound1(br, cr, dr, er, ar, block[9], 13u);
            br = array[0];
            dr = array[1];
            array = RightRound1(ar, br, cr, dr, er, block[2], 15u);
            ar = array[0];
            cr = array[1];
            array = RightRound1(er, ar, br, cr, dr, block[11], 15u);
            er = array[0];
            br = array[1];
            array = RightRound1(dr, er, ar, br, cr, block[4], 5u);
            dr = array[0];
            ar = array[1];
            array = RightRound1(cr, dr, er, ar, br, block[13], 7u);
            cr = array[0];
            er = array[1];
            array = RightRound1(br, cr, dr, er, ar, block[6], 7u);
            br = array[0];
            dr = array[1];
            array = RightRound1(ar, br, cr, dr, er, block[15], 8u);
            ar = array[0];
            cr = array[1];
            array = RightRound1(er, ar, br, cr, dr, block[8], 11u);
            er = array[0];
            br = array[1];
            array = RightRound1(dr, er, ar, br, cr, block[1], 14u);
            dr = array[0];
            ar = array[1];
            array = RightRound1(cr, dr, er, ar, br, block[10], 14u);
            cr = array[0];
            er = array[1];
            array = RightRound1(br, cr, dr, er, ar, block[3], 12u);
            br = array[0];
            dr = array[1];
            array = RightRound1(ar, br, cr, dr, er, block[12], 6u);
            ar = array[0];
            cr = array[1];
            // Right line, steps 16 to 31: function F4.
            array = RightRound2(er, ar, br, cr, dr, block[6], 9u);
            er = array[0];
            br = array[1];
            array = RightRound2(dr, er, ar, br, cr, block[11], 13u);
            dr = array[0];
            ar = array[1];
            array = RightRound2(cr, dr, er, ar, br, block[3], 15u);
            cr = array[0];
            er = array[1];
            array = RightRound2(br, cr, dr, er, ar, block[7], 7u);
            br = array[0];
            dr = array[1];
            array = RightRound2(ar, br, cr, dr, er, block[0], 12u);
            ar = array[0];
            cr = array[1];
            array = RightRound2(er, ar, br, cr, dr, block[13], 8u);
            er = array[0];
            br = array[1];
            array = RightRound2(dr, er, ar, br, cr, block[5], 9u);
            dr = array[0];
            ar = array[1];
            array = RightRound2(cr, dr, er, ar, br, block[10], 11u);
            cr = array[0];
            er = array[1];
            array = RightRound2(br, cr, dr, er, ar, block[14], 7u);
            br = array[0];
            dr = array[1];
            array = RightRound2(ar, br, cr, dr, er, block[15], 7u);
            ar = array[0];
            cr = array[1];
            array = RightRound2(er, ar, br, cr, dr, block[8], 12u);
            er = array[0];
            br = array[1];
            array = RightRound2(dr, er, ar, br, cr, block[12], 7u);
            dr = array[0];
            ar = array[1];
            array = RightRound2(cr, dr, er, ar, br, block[4], 6u);
            cr = array[0];
            er = array[1];
            array = RightRound2(br, cr, dr, er, ar, block[9], 15u);
            br = array[0];
            dr = array[1];
            array = RightRound2(ar, br, cr, dr, er, block[1], 13u);
            ar = array[0];
            cr = array[1];
            array = RightRound2(er, ar, br, cr, dr, block[2], 11u);
            er = array[0];
            br = array[1];
            // Right line, steps 32 to 47: function F3.
            array = RightRound3(dr, er, ar, br, cr, block[15], 9u);
            dr = array[0];
            ar = array[1];
            array = RightRound3(cr, dr, er, ar, br, block[5], 7u);
            cr = array[0];
            er = array[1];
            array = RightRound3(br, cr, dr, er, ar, block[1], 15u);
            br = array[0];
            dr = array[1];
            array = RightRound3(ar, br, cr, dr, er, block[3], 11u);
            ar = array[0];
            cr = array[1];
            array = RightRound3(er, ar, br, cr, dr, block[7], 8u);
            er = array[0];
            br = array[1];
            array = RightRound3(dr, er, ar, br, cr, block[14], 6u);
            dr = array[0];
            ar = array[1];
            array = RightRound3(cr, dr, er, ar, br, block[6], 6u);
            cr = array[0];
            er = array[1];
            array = RightRound3(br, cr, dr, er, ar, block[9], 14u);
            br = array[0];
            dr = array[1];
            array = RightRound3(ar, br, cr, dr, er, block[11], 12u);
            ar = array[0];
            cr = array[1];
            array = RightRound3(er, ar, br, cr, dr, block[8], 13u);
            er = array[0];
            br = array[1];
            array = RightRound3(dr, er, ar, br, cr, block[12], 5u);
            dr = array[0];
            ar = array[1];
            array = RightRound3(cr, dr, er, ar, br, block[2], 14u);
            cr = array[0];
            er = array[1];
            array = RightRound3(br, cr, dr, er, ar, block[10], 13u);
            br = array[0];
            dr = array[1];
            array = RightRound3(ar, br, cr, dr, er, block[0], 13u);
            ar = array[0];
            cr = array[1];
            array = RightRound3(er, ar, br, cr, dr, block[4], 7u);
            er = array[0];
            br = array[1];
            array = RightRound3(dr, er, ar, br, cr, block[13], 5u);
            dr = array[0];
            ar = array[1];
            // Right line, steps 48 to 63: function F2.
            array = RightRound4(cr, dr, er, ar, br, block[8], 15u);
            cr = array[0];
            er = array[1];
            array = RightRound4(br, cr, dr, er, ar, block[6], 5u);
            br = array[0];
            dr = array[1];
            array = RightRound4(ar, br, cr, dr, er, block[4], 8u);
            ar = array[0];
            cr = array[1];
            array = RightRound4(er, ar, br, cr, dr, block[1], 11u);
            er = array[0];
            br = array[1];
            array = RightRound4(dr, er, ar, br, cr, block[3], 14u);
            dr = array[0];
            ar = array[1];
            array = RightRound4(cr, dr, er, ar, br, block[11], 14u);
            cr = array[0];
            er = array[1];
            array = RightRound4(br, cr, dr, er, ar, block[15], 6u);
            br = array[0];
            dr = array[1];
            array = RightRound4(ar, br, cr, dr, er, block[0], 14u);
            ar = array[0];
            cr = array[1];
            array = RightRound4(er, ar, br, cr, dr, block[5], 6u);
            er = array[0];
            br = array[1];
            array = RightRound4(dr, er, ar, br, cr, block[12], 9u);
            dr = array[0];
            ar = array[1];
            array = RightRound4(cr, dr, er, ar, br, block[2], 12u);
            cr = array[0];
            er = array[1];
            array = RightRound4(br, cr, dr, er, ar, block[13], 9u);
            br = array[0];
            dr = array[1];
            array = RightRound4(ar, br, cr, dr, er, block[9], 12u);
            ar = array[0];
            cr = array[1];
            array = RightRound4(er, ar, br, cr, dr, block[7], 5u);
            er = array[0];
            br = array[1];
            array = RightRound4(dr, er, ar, br, cr, block[10], 15u);
            dr = array[0];
            ar = array[1];
            array = RightRound4(cr, dr, er, ar, br, block[14], 8u);
            cr = array[0];
            er = array[1];
            // Right line, steps 64 to 79: plain parity F1 with no constant, through the helper
            // named RightRound5.
            array = RightRound5(br, cr, dr, er, ar, block[12], 8u);
            br = array[0];
            dr = array[1];
            array = RightRound5(ar, br, cr, dr, er, block[15], 5u);
            ar = array[0];
            cr = array[1];
            array = RightRound5(er, ar, br, cr, dr, block[10], 12u);
            er = array[0];
            br = array[1];
            array = RightRound5(dr, er, ar, br, cr, block[4], 9u);
            dr = array[0];
            ar = array[1];
            array = RightRound5(cr, dr, er, ar, br, block[1], 12u);
            cr = array[0];
            er = array[1];
            array = RightRound5(br, cr, dr, er, ar, block[5], 5u);
            br = array[0];
            dr = array[1];
            array = RightRound5(ar, br, cr, dr, er, block[8], 14u);
            ar = array[0];
            cr = array[1];
            array = RightRound5(er, ar, br, cr, dr, block[7], 6u);
            er = array[0];
            br = array[1];
            array = RightRound5(dr, er, ar, br, cr, block[6], 8u);
            dr = array[0];
            ar = array[1];
            array = RightRound5(cr, dr, er, ar, br, block[2], 13u);
            cr = array[0];
            er = array[1];
            array = RightRound5(br, cr, dr, er, ar, block[13], 6u);
            br = array[0];
            dr = array[1];
            array = RightRound5(ar, br, cr, dr, er, block[14], 5u);
            ar = array[0];
            cr = array[1];
            array = RightRound5(er, ar, br, cr, dr, block[0], 15u);
            er = array[0];
            br = array[1];
            array = RightRound5(dr, er, ar, br, cr, block[3], 13u);
            dr = array[0];
            ar = array[1];
            array = RightRound5(cr, dr, er, ar, br, block[9], 11u);
            cr = array[0];
            er = array[1];
            array = RightRound5(br, cr, dr, er, ar, block[11], 11u);
            br = array[0];
            dr = array[1];
            // Combines both lines with the old chaining words, each new word mixing one old word,
            // one left value and one right value. The new state[0] is first held in dr because it
            // needs the old state[1], which is overwritten on the next line. The later assignments
            // also read state[0] before it is replaced, so the order of these six lines matters.
            dr += cl + state[1];
            state[1] = state[2] + dl + er;
            state[2] = state[3] + el + ar;
            state[3] = state[4] + al + br;
            state[4] = state[0] + bl + cr;
            state[0] = dr;
        }

        /// <summary>
        /// Reads four bytes at offset as a little-endian word: bytes 01 02 03 04 give 0x04030201.
        /// The caller must ensure offset + 3 is within data.
        /// </summary>
        private static uint ReadWord(byte[] data, int offset)
        {
            return (uint)((data[offset + 3] << 24) & 0xFF000000u) | (uint)((data[offset + 2] << 16) & 0xFF0000) | (uint)((data[offset + 1] << 8) & 65280) | (uint)(data[offset] & 0xFF);
        }

        /// <summary>
        /// Inverse of ReadWord: writes value least significant byte first into
        /// output[offset..offset+3]. 0x04030201 becomes 01 02 03 04.
        /// </summary>
        private static void WriteWord(uint value, byte[] output, int offset)
        {
            output[offset + 3] = (byte)((value >> 24) & 0xFFu);
            output[offset + 2] = (byte)((value >> 16) & 0xFFu);
            output[offset + 1] = (byte)((value >> 8) & 0xFFu);
            output[offset] = (byte)(value & 0xFFu);
        }

        /// <summary>
        /// Circular left rotation of a 32-bit value. All callers pass counts from 5 to 15, so
        /// neither shift is 32 or more.
        /// </summary>
        private static uint RotateLeft(uint value, uint bits)
        {
            return (value << (int)bits) | (value >> (int)(32 - bits));
        }

        /// <summary>
        /// Bitwise parity of the three inputs; used by the first left round and the last right
        /// round.
        /// </summary>
        private static uint F1(uint x, uint y, uint z)
        {
            return x ^ y ^ z;
        }

        /// <summary>
        /// Bitwise choice: each result bit comes from y where x is 1 and from z where x is 0.
        /// </summary>
        private static uint F2(uint x, uint y, uint z)
        {
            return (x & y) | (~x & z);
        }

        /// <summary>
        /// Bitwise OR of x with the complement of y, then XOR with z.
        /// </summary>
        private static uint F3(uint x, uint y, uint z)
        {
            return (x | ~y) ^ z;
        }

        /// <summary>
        /// Bitwise choice on z: each result bit comes from x where z is 1 and from y where z is 0.
        /// </summary>
        private static uint F4(uint x, uint y, uint z)
        {
            return (x & z) | (y & ~z);
        }

        /// <summary>
        /// XOR of x with the OR of y and the complement of z; used by the last left round and the
        /// first right round.
        /// </summary>
        private static uint F5(uint x, uint y, uint z)
        {
            return x ^ (y | ~z);
        }

        /// <summary>
        /// One step function: a becomes rotl(a + f(b,c,d) + word + constant, shift) + e, and c is
        /// rotated left by 10. All sums wrap modulo 2^32. It returns the pair as {new a, new c}
        /// because both values change and b, d and e are left alone. The other nine helpers differ
        /// only in their function and constant.
        /// </summary>
        private static uint[] LeftRound1(uint a, uint b, uint c, uint d, uint e, uint word, uint shift)
        {
            // Left round 1 adds no constant, so only the function value and the message word are
            // added.
            a += F1(b, c, d) + word;
            a = RotateLeft(a, shift) + e;
            // The rotation by 10 of the third input is part of every step, in both lines.
            c = RotateLeft(c, 10u);
            return new uint[2] { a, c };
        }

        /// <summary>
        /// Same step as LeftRound1 but with F2 and a fixed additive constant.
        /// </summary>
        private static uint[] LeftRound2(uint a, uint b, uint c, uint d, uint e, uint word, uint shift)
        {
            a += F2(b, c, d) + word + 1518500249;
            a = RotateLeft(a, shift) + e;
            c = RotateLeft(c, 10u);
            return new uint[2] { a, c };
        }

        /// <summary>
        /// Same step with F3 and its own constant.
        /// </summary>
        private static uint[] LeftRound3(uint a, uint b, uint c, uint d, uint e, uint word, uint shift)
        {
            a += F3(b, c, d) + word + 1859775393;
            a = RotateLeft(a, shift) + e;
            c = RotateLeft(c, 10u);
            return new uint[2] { a, c };
        }

        /// <summary>
        /// Same step with F4 and its own constant.
        /// </summary>
        private static uint[] LeftRound4(uint a, uint b, uint c, uint d, uint e, uint word, uint shift)
        {
            a += F4(b, c, d) + word + 2400959708u;
            a = RotateLeft(a, shift) + e;
            c = RotateLeft(c, 10u);
            return new uint[2] { a, c };
        }

        /// <summary>
        /// Same step with F5 and its own constant.
        /// </summary>
        private static uint[] LeftRound5(uint a, uint b, uint c, uint d, uint e, uint word, uint shift)
        {
            a += F5(b, c, d) + word + 2840853838u;
            a = RotateLeft(a, shift) + e;
            c = RotateLeft(c, 10u);
            return new uint[2] { a, c };
        }

        /// <summary>
        /// Right-line step for the last right round: F1 with no constant, the same computation as
        /// LeftRound1.
        /// </summary>
        private static uint[] RightRound5(uint a, uint b, uint c, uint d, uint e, uint word, uint shift)
        {
            a += F1(b, c, d) + word;
            a = RotateLeft(a, shift) + e;
            c = RotateLeft(c, 10u);
            return new uint[2] { a, c };
        }

        /// <summary>
        /// Right-line step for the fourth right round: F2 with the right line's own constant.
        /// </summary>
        private static uint[] RightRound4(uint a, uint b, uint c, uint d, uint e, uint word, uint shift)
        {
            a += F2(b, c, d) + word + 2053994217;
            a = RotateLeft(a, shift) + e;
            c = RotateLeft(c, 10u);
            return new uint[2] { a, c };
        }

        /// <summary>
        /// Right-line step for the third right round: F3 with the right line's own constant.
        /// </summary>
        private static uint[] RightRound3(uint a, uint b, uint c, uint d, uint e, uint word, uint shift)
        {
            a += F3(b, c, d) + word + 1836072691u;
            a = RotateLeft(a, shift) + e;
            c = RotateLeft(c, 10u);
            return new uint[2] { a, c };
        }

        /// <summary>
        /// Right-line step for the second right round: F4 with the right line's own constant.
        /// </summary>
        private static uint[] RightRound2(uint a, uint b, uint c, uint d, uint e, uint word, uint shift)
        {
            a += F4(b, c, d) + word + 1548603684u;
            a = RotateLeft(a, shift) + e;
            c = RotateLeft(c, 10u);
            return new uint[2] { a, c };
        }

        /// <summary>
        /// Right-line step for the first right round: F5 with the right line's own constant, which
        /// mirrors the left line's function order in reverse.
        /// </summary>
        private static uint[] RightRound1(uint a, uint b, uint c, uint d, uint e, uint word, uint shift)
        {
            a += F5(b, c, d) + word + 1352829926u;
            a = RotateLeft(a, shift) + e;
            c = RotateLeft(c, 10u);
            return new uint[2] { a, c };
        }
    }
}
