namespace QueryEngine {
    internal abstract class TableEncoding : System.Text.Encoding {
        /// <summary>
        /// Sets DecodeTable and SourceTable before Initialize, since building the encode tables
        /// reads both of them.
        /// </summary>
        public TableEncoding(int codePage, string webName, char[] decodeTable, char[] sourceTable) {
            CodePage = codePage;
            SourceTable = sourceTable;
            DecodeTable = decodeTable;
            Initialize();
        }

        internal readonly int CodePage;

        internal readonly char[] SourceTable;
        internal char[] DecodeTable;
        internal char[] EncodeTable;
        internal char[] PageIndex;

        bool initialized;

        bool tablesBuilt;

        /// <summary>
        /// Byte written by GetBytes for any char, or surrogate pair, that FindByte cannot map.
        /// </summary>
        private readonly byte replacementByte = 0x3f;

        protected internal abstract void PrepareTables();

        /// <summary>
        /// Char written by GetChars when DecodeChar returns EncodingTables.f.
        /// </summary>
        readonly char replacementChar = '�';

        private void Initialize() {
            // PrepareTables runs first because EnsureTablesBuilt locks on EncodeTable and passes
            // it and PageIndex to EncodingTables.L.
            PrepareTables();

            initialized = false;
            tablesBuilt = false;


            MarkInitialized();
            EnsureTablesBuilt();
        }

        public override int GetByteCount(char[] chars, int index, int count) {
            // Single-byte encoding: one char maps to one byte, except an unmapped surrogate pair,
            // which encodes to a single replacement byte.
            int byteCount = count;
            int end = index + count;
            for (int i = index; i < end; i++) {
                if (char.IsHighSurrogate(chars[i]) && i + 1 < end && char.IsLowSurrogate(chars[i + 1])
                    && FindByte(chars[i]) == EncodingTables.n) {
                    byteCount--;
                    i++;
                }
            }
            return byteCount;
        }
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex) {
            var bytePosition = byteIndex;
            // Output is capped at one byte per input char, so no more chars are read than bytes
            // can hold.
            int charEnd = charIndex + System.Math.Min(charCount, bytes.Length);
            while (charIndex < charEnd) {
                char current = chars[charIndex++];
                int encoded = FindByte(current);
                if (encoded == EncodingTables.n) {
                    // An unmapped high surrogate followed by a low surrogate uses both chars but
                    // writes only one replacement byte.
                    if (char.IsHighSurrogate(current) && charIndex < charEnd && char.IsLowSurrogate(chars[charIndex])) {
                        // When the char count was cut down to the buffer length, the pair frees
                        // one byte of room, so the scan end moves forward by one.
                        if (charCount > bytes.Length) {
                            charEnd++;
                            charCount--;
                        }

                        charIndex++;
                    }

                    bytes[bytePosition++] = replacementByte;
                }
                else 
                        bytes[bytePosition++] = (byte)encoded;
            }

            var written = bytePosition - byteIndex;
            return written;
        }

        public override int GetCharCount(byte[] bytes, int index, int count) {
            int charCount = count;
            return charCount;
        }
        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            // Clips the byte count to the room left in chars, because each byte decodes to exactly
            // one char.
            if (byteCount > chars.Length - charIndex)
                byteCount = chars.Length - charIndex;

            var position = charIndex;
            for (; position < charIndex + byteCount;)
            {
                chars[position] = DecodeChar(bytes[byteIndex++]);
                // A decoded EncodingTables.f marks a byte with no mapping, which is written as
                // replacementChar.
                if (chars[position] == EncodingTables.f)
                    chars[position] = replacementChar;

                position++;
            }
            var written = position - charIndex;
            return written;
        }

        public override int GetMaxByteCount(int charCount) {
            int maxCount = charCount;
            return maxCount;
        }

        public override int GetMaxCharCount(int byteCount) {
            // Each byte yields exactly one char.
            int maxCount = byteCount;
            return maxCount;
        }

        public int FindByte(char value) {
            // Two-level lookup: the high byte of the char picks a page offset, and the low byte
            // indexes within that page, e.g. 0x0141 reads EncodeTable[PageIndex[0x01] + 0x41].
            var page = PageIndex[value >> 8];
            int result;
            if (page == EncodingTables.n) {
                result = EncodingTables.n;
            }
            else
                result = EncodeTable[page + (value & 0xff)];

            return result;
        }

        public char DecodeChar(int value)
        {
            // Shifts the byte by 0x80 and wraps past the table end; with a 256-entry table, byte
            // 0x00 reads entry 128 and byte 0x80 reads entry 0.
            char result = DecodeTable[value + 0x80 >= DecodeTable.Length ? value + 0x80 - DecodeTable.Length : value + 0x80];
            return result;
        }

        internal void MarkInitialized() {
            if (!initialized)
                initialized = true;
        }

        internal void EnsureTablesBuilt() {
            if (!tablesBuilt)
                lock (EncodeTable) {
                    // The second check inside the lock makes EncodingTables.L run at most once per
                    // instance, even when several threads reach this point together.
                    if (!tablesBuilt) {
                        EncodingTables.L(DecodeTable, SourceTable, EncodeTable, PageIndex);
                        tablesBuilt = true;
                    }
                }
        }
    }
}
