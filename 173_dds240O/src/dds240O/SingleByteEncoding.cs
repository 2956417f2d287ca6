/*
 * Converts between bytes and Unicode characters for one single-byte code page, with subclasses
 * supplying the tables through InitializeTables. The constructor stores the forward table, runs
 * the subclass setup, then builds the char-to-byte arrays once under a lock. Encoding finds each
 * char through a page array and a page-offset array, writing byte 63 ('?') where gRt.ckc marks no
 * mapping. Decoding reads a rotated forward table and turns gRt.l into U+FFFD, and since every
 * byte yields one char, the count methods return their input size.
 */
using System;
using System.Text;
using System.Threading;

namespace dds240O
{
    internal abstract class SingleByteEncoding : Encoding
    {
        internal readonly int codePageNumber;

        internal readonly char[] extraMappings;

        /// <summary>
        /// Indexed by byte value plus 128, wrapping by the table length, so the upper half of the
        /// byte range comes first; see ByteToChar.
        /// </summary>
        internal char[] byteToChar;

        internal char[] charToByte;

        /// <summary>
        /// Indexed by a char's high byte; each entry is either gRt.ckc or an offset into charToByte
        /// where that page's slots begin.
        /// </summary>
        internal char[] charToBytePage;

        private bool initialized;

        private bool reverseTablesBuilt;

        private readonly byte replacementByte = 63;

        private readonly char replacementChar = (char)65533;

        protected internal abstract void InitializeTables();

        public SingleByteEncoding(int codePage, string name, char[] byteTable, char[] extraTable)
        {
            this.codePageNumber = codePage;
            this.extraMappings = extraTable;
            this.byteToChar = byteTable;
            this.Initialize();
        }

        private void Initialize()
        {
            // The subclass runs first so charToByte is set before BuildReverseTables locks on it;
            // a null array there would make Monitor.Enter throw.
            this.InitializeTables();
            this.initialized = false;
            this.reverseTablesBuilt = false;
            this.MarkInitialized();
            this.BuildReverseTables();
        }

        public override int GetByteCount(char[] chars, int index, int count)
        {
            int result = count;
            int end = index + count;
            for (int i = index; i < end; i++)
            {
                // An unmapped surrogate pair encodes to a single replacement byte.
                if (char.IsHighSurrogate(chars[i]) && i + 1 < end && char.IsLowSurrogate(chars[i + 1])
                    && this.CharToByte(chars[i]) == gRt.ckc)
                {
                    // For 'A' followed by an unmapped pair, the count starts at 3 and ends at 2.
                    result--;
                    i++;
                }
            }
            return result;
        }

        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            int position = byteIndex;
            // Input is capped by the output array's length, one byte per char.
            int end = charIndex + Math.Min(charCount, bytes.Length);
            while (charIndex < end)
            {
                char current = chars[charIndex++];
                int mapped = this.CharToByte(current);
                if (mapped != gRt.ckc)
                {
                    bytes[position++] = (byte)mapped;
                }
                else
                {
                    if (char.IsHighSurrogate(current) && charIndex < end && char.IsLowSurrogate(chars[charIndex]))
                    {
                        // When the cap cut input short, the skipped low surrogate took no output
                        // slot, so the window widens by one char. With a 2-byte array and an
                        // unmapped pair followed by 'A', end moves from 2 to 3 and 'A' is still
                        // written.
                        if (charCount > bytes.Length)
                        {
                            end++;
                            charCount--;
                        }
                        charIndex++;
                    }
                    bytes[position++] = this.replacementByte;
                }
            }
            int result = position - byteIndex;
            return result;
        }

        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            int result = count;
            return result;
        }

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            // Clamps to the room left in chars so decoding never writes past its end; the return
            // value then reports the reduced count.
            if (byteCount > chars.Length - charIndex)
            {
                byteCount = chars.Length - charIndex;
            }
            for (int i = 0; i < byteCount; i++)
            {
                chars[charIndex + i] = this.ByteToChar(bytes[byteIndex++]);
                // gRt.l marks a byte with no character, which becomes U+FFFD.
                if (chars[charIndex + i] == gRt.l)
                {
                    chars[charIndex + i] = this.replacementChar;
                }
            }
            int result = byteCount;
            return result;
        }

        public override int GetMaxByteCount(int charCount)
        {
            int result = charCount;
            return result;
        }

        public override int GetMaxCharCount(int byteCount)
        {
            int result = byteCount;
            return result;
        }

        public int CharToByte(char value)
        {
            // Two-level lookup: the high byte picks a page, the low byte the slot within it. For
            // U+00E9 the offset comes from charToBytePage[0] and the slot is that offset plus
            // 0xE9.
            int page = (int)this.charToBytePage[(int)(value >> 8)];
            int result;
            if (page == gRt.ckc)
            {
                result = gRt.ckc;
            }
            else
            {
                result = (int)this.charToByte[page + (int)(value & 'ÿ')];
            }
            return result;
        }

        public char ByteToChar(int value)
        {
            // Rotates the index by 128: with a 256-long table, byte 0 reads slot 128 and byte 200
            // reads slot 72.
            char result = this.byteToChar[value + 128 >= this.byteToChar.Length ? (value + 128 - this.byteToChar.Length) : (value + 128)];
            return result;
        }

        internal void MarkInitialized()
        {
            if (!this.initialized)
            {
                this.initialized = true;
            }
        }

        internal void BuildReverseTables()
        {
            // The outer test skips the lock once the tables are built; the inner one stops a
            // thread that waited on the lock from building them again.
            if (!this.reverseTablesBuilt)
            {
                bool lockTaken = false;
                char[] lockObject = this.charToByte;
                try
                {
                    Monitor.Enter(lockObject, ref lockTaken);
                    if (!this.reverseTablesBuilt)
                    {
                        gRt.a(this.byteToChar, this.extraMappings, this.charToByte, this.charToBytePage);
                        this.reverseTablesBuilt = true;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(lockObject);
                    }
                }
            }
        }
    }
}
