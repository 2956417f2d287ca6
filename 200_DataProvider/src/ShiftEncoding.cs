/*
 * Converts between UTF-16 text and a stateful code page in which byte 14 switches to double-byte
 * mode and byte 15 switches back to single-byte mode. Construction calls the abstract
 * LoadMappingData. It then builds per-lead-byte decode rows and a single-byte decode table from
 * string data, and hands the raw data and the encode arrays to CodePageData.N. GetBytes looks up
 * each char through EncodeChar and emits shift bytes only when the mode changes. GetChars walks
 * the bytes through the decode tables and yields U+FFFD for stray shifts, truncated pairs or
 * unmapped codes. The count methods rerun the conversions with a null target, which SetByte and
 * SetChar turn into pure counting.
 */
using System;
using System.Text;
using System.Threading;
namespace DataProvider
{
    internal abstract class ShiftEncoding : Encoding
    {
        internal readonly int CodePage;
        /// <summary>
        /// Each char's position stands for a byte value. It becomes SingleByteTable, which GetChars
        /// indexes directly with the lead byte in single-byte mode.
        /// </summary>
        internal readonly string SingleByteData;
        /// <summary>
        /// One string per lead byte: the char at position i decodes the pair (lead, minTrailByte +
        /// i). A null row becomes CodePageData.v when the tables are built.
        /// </summary>
        internal readonly string[] DoubleByteRows;
        /// <summary>
        /// Read only to pass it, along with MappingExtra, to CodePageData.N when the encode index
        /// is built.
        /// </summary>
        internal readonly string MappingSource;
        internal readonly string MappingExtra;
        /// <summary>
        /// Indexed by lead byte. Its object is also the lock in EnsureTablesBuilt, so it has to be
        /// non-null and at least as long as DoubleByteRows before that runs.
        /// </summary>
        protected internal char[][] DoubleByteTable;
        internal char[] SingleByteTable;
        private bool tablesBuilt;
        /// <summary>
        /// Flat encode table read by EncodeChar. GetBytes treats CodePageData.k as unmappable,
        /// writes codes above CodePageData.X as two bytes with the high byte first, and writes any
        /// other code as one byte. Its object is the lock in BuildIndexTable.
        /// </summary>
        protected internal char[] IndexTable;

        /// <summary>
        /// Start offset into IndexTable for each high byte of a char.
        /// </summary>
        protected internal char[] RowOffsets;

        protected internal bool MapBuilt;

        protected internal abstract void LoadMappingData();

        /// <summary>
        /// Written once for each unmappable char; GetBytes would also write a second byte if the
        /// array held one.
        /// </summary>
        private byte[] replacementBytes = new byte[] { 111 };

        /// <summary>
        /// Valid trail bytes run from 64 to 254 inclusive, so a full double-byte row has 191
        /// entries, with trail 64 at position 0.
        /// </summary>
        private int minTrailByte = 64;

        private int maxTrailByte = 254;

        /// <summary>
        /// Cleared in the constructor; GetBytes and GetChars keep their own local shift state
        /// instead of reading this field.
        /// </summary>
        protected internal int ShiftState;

        /// <summary>
        /// Stores the raw mapping data before Initialize, because LoadMappingData and both builders
        /// read these fields. LoadMappingData therefore runs before any derived constructor body.
        /// </summary>
        public ShiftEncoding(int this_codePage, String this_name, String this_singleByteData, String[] this_doubleByteRows, String this_mappingSource, String this_mappingExtra)
            : base()
        {
            this.CodePage = this_codePage;
            this.SingleByteData = this_singleByteData;
            this.DoubleByteRows = this_doubleByteRows;
            this.MappingSource = this_mappingSource;
            this.MappingExtra = this_mappingExtra;
            this.ShiftState = 0;
            this.Initialize();
        }

        private void Initialize()
        {
            // Runs first because the builders lock on DoubleByteTable and IndexTable, and
            // Monitor.Enter throws on a null object. Clearing both flags afterwards makes both
            // builders run fully during construction.
            LoadMappingData();
            this.tablesBuilt = false;
            this.MapBuilt = false;
            this.EnsureTablesBuilt();
            this.BuildIndexTable();
        }

        public override int GetByteCount(char[] this_chars, int this_index, int this_count)
        {
            // The null target makes GetBytes count only, so the count includes shift and
            // replacement bytes exactly as they would be written.
            int this_n = GetBytes(this_chars, this_index, this_count, (byte[])null, 0);
            return this_n;
        }

        public override int GetBytes(char[] this_chars, int this_charIndex, int this_charCount, byte[] this_bytes, int this_byteIndex)
        {
            int this_originalByteIndex = this_byteIndex;
            int this_maxCharIndex = this_charIndex + this_charCount;
            int this_shiftState = 0;
            while (this_charIndex < this_maxCharIndex)
            {
                char this_ch = this_chars[this_charIndex++];
                int this_code = EncodeChar(this_ch);
                // An unmappable char first leaves double-byte mode, because the replacement bytes
                // are single-byte.
                if (this_code == CodePageData.k)
                {
                    // When q holds for this char and l holds for the next one, the next char is
                    // consumed too, so the pair gets a single replacement.
                    if (CodePageData.q(this_ch) && (this_charIndex < this_maxCharIndex && CodePageData.l(this_chars[this_charIndex])))
                    {
                        this_charIndex++;
                    }
                    if (this_shiftState == 1)
                    {
                        this_shiftState = 0;
                        SetByte(this_bytes, this_byteIndex++, 15);
                    }
                    SetByte(this_bytes, this_byteIndex++, replacementBytes[0]);
                    if (replacementBytes.Length > 1)
                    {
                        SetByte(this_bytes, this_byteIndex++, replacementBytes[1]);
                    }
                }
                else if (this_code > CodePageData.X)
                {
                    // Example: if 0x4A5B is above X, a one-byte char followed by that code gives
                    // its byte, then 14, 0x4A, 0x5B, and finally the closing 15.
                    if (this_shiftState == 0)
                    {
                        this_shiftState = 1;
                        SetByte(this_bytes, this_byteIndex++, 14);
                    }
                    SetByte(this_bytes, this_byteIndex++, (byte)(this_code >> 8));
                    SetByte(this_bytes, this_byteIndex++, (byte)this_code);
                }
                else
                {
                    if (this_shiftState == 1)
                    {
                        this_shiftState = 0;
                        SetByte(this_bytes, this_byteIndex++, 15);
                    }
                    SetByte(this_bytes, this_byteIndex++, (byte)this_code);
                }
            }
            // Output always ends in single-byte mode, so each call's bytes decode on their own.
            // The shift state is local to each call.
            if (this_shiftState == 1)
            {
                this_shiftState = 0;
                SetByte(this_bytes, this_byteIndex++, 15);
            }
            int this_written = this_byteIndex - this_originalByteIndex;
            return this_written;
        }

        private void SetByte(byte[] this_bytes, int this_index, byte this_value)
        {
            if (this_bytes != null)
            {
                this_bytes[this_index] = this_value;
            }
        }

        public override int GetCharCount(byte[] this_bytes, int this_index, int this_count)
        {
            // The null target makes GetChars count only, including the replacement chars for stray
            // shifts.
            int this_n = GetChars(this_bytes, this_index, this_count, (char[])null, 0);
            return this_n;
        }

        public override int GetChars(byte[] this_bytes, int this_byteIndex, int this_byteCount, char[] this_chars, int this_charIndex)
        {
            int this_originalCharIndex = this_charIndex;
            int this_maxByteIndex = this_byteIndex + this_byteCount;
            // Decoding always starts in single-byte mode, with a shift state local to this call.
            int this_shiftState = 0;
            char this_replacement = '\uFFFD';
            while (this_byteIndex < this_maxByteIndex)
            {
                int this_lead = this_bytes[this_byteIndex++] & 255;
                // A shift-out while already in double-byte mode becomes one replacement char and
                // does not change the mode.
                if (this_lead == 14)
                {
                    if (this_shiftState != 0)
                    {
                        SetChar(this_chars, this_charIndex++, this_replacement);
                        continue;
                    }
                    this_shiftState = 1;
                }
                else if (this_lead == 15)
                {
                    // A shift-in in single-byte mode becomes a replacement char; a valid shift-in
                    // produces no output.
                    if (this_shiftState != 1)
                    {
                        SetChar(this_chars, this_charIndex++, this_replacement);
                        continue;
                    }
                    this_shiftState = 0;
                    continue;
                }
                else
                {
                    char this_result = CodePageData.y;
                    if (this_shiftState == 0)
                    {
                        this_result = this.SingleByteTable[this_lead];
                        if (this_result == CodePageData.y)
                        {
                            this_result = this_replacement;
                        }
                    }
                    else if (this_maxByteIndex == this_byteIndex)
                    {
                        this_result = this_replacement;
                    }
                    else
                    {
                        int this_trail = this_bytes[this_byteIndex++] & 255;
                        // A trail outside 64..254, or a table entry equal to CodePageData.y, gives
                        // a replacement. For example, lead 0x45 with trail 0x41 reads
                        // DoubleByteTable[0x45][1].
                        if (this_trail < this.minTrailByte || this_trail > this.maxTrailByte || (this_result = this.DoubleByteTable[this_lead][this_trail - this.minTrailByte]) == CodePageData.y)
                        {
                            this_result = this_replacement;
                        }
                    }
                    SetChar(this_chars, this_charIndex++, this_result);
                }
            }
            int this_written = this_charIndex - this_originalCharIndex;
            return this_written;
        }

        private void SetChar(char[] this_chars, int this_index, char this_value)
        {
            if (this_chars != null)
            {
                this_chars[this_index] = this_value;
            }
        }

        public override int GetMaxByteCount(int this_charCount)
        {
            // A fixed bound of five bytes per char, which Encoding callers use to size output
            // buffers.
            int this_n = this_charCount * 5;
            return this_n;
        }

        public override int GetMaxCharCount(int this_byteCount)
        {
            // Each byte read yields at most one char: a shift byte yields none or one replacement,
            // and a lead and trail pair yields one.
            int this_n = this_byteCount;
            return this_n;
        }

        public int EncodeChar(char this_ch)
        {
            int this_n = this.IndexTable[this.RowOffsets[this_ch >> 8] + (this_ch & 255)];
            return this_n;
        }

        internal void EnsureTablesBuilt()
        {
            object this_o = default(object);
            bool this_entered;
            // Double-checked: the flag is read without the lock and again after entering it, so
            // the fill runs once even if threads race.
            bool this_lockTaken = this.tablesBuilt;
            if (!this_lockTaken)
            {
                this_entered = false;
                try
                {
                    Monitor.Enter(this_o = this.DoubleByteTable, ref this_entered);
                    this_lockTaken = this.tablesBuilt;
                    if (!this_lockTaken)
                    {
                        for (int this_row = 0; this_row < this.DoubleByteRows.Length; this_row++)
                        {
                            if (this.DoubleByteRows[this_row] == null)
                            {
                                this.DoubleByteTable[this_row] = CodePageData.v;
                            }
                            else
                            {
                                this.DoubleByteTable[this_row] = this.DoubleByteRows[this_row].ToCharArray();
                            }
                        }
                        // The flag is set last, only after every row and the single-byte table are
                        // filled.
                        this.SingleByteTable = this.SingleByteData.ToCharArray();
                        this.tablesBuilt = true;
                    }
                }
                finally
                {
                    if (this_entered)
                    {
                        Monitor.Exit(this_o);
                    }
                }
            }
        }

        protected internal virtual void BuildIndexTable()
        {
            object this_o = default(object);
            bool this_entered;
            bool this_lockTaken = this.MapBuilt;
            if (!this_lockTaken)
            {
                this_entered = false;
                try
                {
                    // Same double-checked pattern as EnsureTablesBuilt, locking on the IndexTable
                    // array before CodePageData.N receives the raw data, the trail range,
                    // IndexTable and RowOffsets.
                    Monitor.Enter(this_o = this.IndexTable, ref this_entered);
                    this_lockTaken = this.MapBuilt;
                    if (!this_lockTaken)
                    {
                        CodePageData.N(this.DoubleByteRows, this.SingleByteData, this.MappingSource, this.MappingExtra, this.minTrailByte, this.maxTrailByte, this.IndexTable, this.RowOffsets);

                        this.MapBuilt = true;
                    }
                }
                finally
                {
                    if (this_entered)
                    {
                        Monitor.Exit(this_o);
                    }
                }
            }
        }
    }
}
