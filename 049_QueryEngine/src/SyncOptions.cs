/*
 * Parses comma-separated null and empty handling modes into one packed int. The low byte holds
 * insert modes (1, 2, 4), the second byte update modes (256, 512, 1024) and the third byte read
 * modes (65536, 131072). Two mirrored tables, filled with Swap, map names to bits and bits back to
 * names. ParseNullMode and ParseEmptyMode differ only in the defaults they supply for a group left
 * unspecified. Each group may hold at most one mode, which ParseModes enforces after all names are
 * OR-ed in.
 */
using System;

namespace QueryEngine
{
    internal sealed class SyncOptions
    {
        /// <summary>
        /// Packed mode bits. A group whose bits are all zero means no mode was named for it.
        /// </summary>
        internal int optionBits;
        private static SynchronizedTable<string, int> m_stringModeToIntMapping;
        private static SynchronizedTable<int, string> m_intModeToStringMapping;
        public static SyncOptions NullOptions;
        public static SyncOptions EmptyOptions;
        static SyncOptions()
        {
            SyncOptions.m_stringModeToIntMapping = new SynchronizedTable<string, int>();
            SyncOptions.m_intModeToStringMapping = new SynchronizedTable<int, string>();
            // NullOptions is 65536 + 256 + 1, that is READASNULL, UPDATETONULL and INSERTASNULL.
            // EmptyOptions is 131072 + 512 + 2, the three EMPTY modes. Both are built before the
            // tables are filled, which works because the constructor only stores the bits.
            SyncOptions.NullOptions = new SyncOptions(65793);
            SyncOptions.EmptyOptions = new SyncOptions(131586);
            SyncOptions.m_stringModeToIntMapping.Swap("READASNULL", 65536);
            SyncOptions.m_stringModeToIntMapping.Swap("READASEMPTY", 131072);
            SyncOptions.m_stringModeToIntMapping.Swap("UPDATETONULL", 256);
            SyncOptions.m_stringModeToIntMapping.Swap("UPDATETOEMPTY", 512);
            SyncOptions.m_stringModeToIntMapping.Swap("IGNOREINUPDATE", 1024);
            SyncOptions.m_stringModeToIntMapping.Swap("INSERTASNULL", 1);
            SyncOptions.m_stringModeToIntMapping.Swap("INSERTASEMPTY", 2);
            SyncOptions.m_stringModeToIntMapping.Swap("IGNOREININSERT", 4);
            SyncOptions.m_intModeToStringMapping.Swap(65536, "READASNULL");
            SyncOptions.m_intModeToStringMapping.Swap(131072, "READASEMPTY");
            SyncOptions.m_intModeToStringMapping.Swap(256, "UPDATETONULL");
            SyncOptions.m_intModeToStringMapping.Swap(512, "UPDATETOEMPTY");
            SyncOptions.m_intModeToStringMapping.Swap(1024, "IGNOREINUPDATE");
            SyncOptions.m_intModeToStringMapping.Swap(1, "INSERTASNULL");
            SyncOptions.m_intModeToStringMapping.Swap(2, "INSERTASEMPTY");
            SyncOptions.m_intModeToStringMapping.Swap(4, "IGNOREININSERT");
        }

        private SyncOptions(int bits)
        {
            this.optionBits = bits;
        }

        public static SyncOptions ParseEmptyMode(string modes)
        {
            SyncOptions result;
            // Null or empty input returns the shared EmptyOptions instance rather than a new one.
            if (modes == null || modes.Length <= 0)
            {
                result = SyncOptions.EmptyOptions;
            }
            else
            {
                int[] defaults = new int[3];
                defaults[0] = SyncOptions.m_stringModeToIntMapping.GetItem("READASEMPTY");
                defaults[1] = SyncOptions.m_stringModeToIntMapping.GetItem("UPDATETOEMPTY");
                defaults[2] = SyncOptions.m_stringModeToIntMapping.GetItem("INSERTASEMPTY");
                result = SyncOptions.ParseModes(modes, defaults);
            }
            return result;
        }
        public static SyncOptions ParseNullMode(string modes)
        {
            SyncOptions result;
            if (modes == null || modes.Length <= 0)
            {
                result = SyncOptions.NullOptions;
            }
            else
            {
                int[] defaults = new int[3];
                defaults[0] = SyncOptions.m_stringModeToIntMapping.GetItem("READASNULL");
                defaults[1] = SyncOptions.m_stringModeToIntMapping.GetItem("UPDATETONULL");
                defaults[2] = SyncOptions.m_stringModeToIntMapping.GetItem("INSERTASNULL");
                result = SyncOptions.ParseModes(modes, defaults);
            }
            return result;
        }
        /// <summary>
        /// Example: ParseEmptyMode("ReadAsNull,IgnoreInUpdate") sets 65536 and 1024 and leaves the
        /// insert group at 0. The insert group is then filled with the INSERTASEMPTY default 2,
        /// giving 66562. "ReadAsNull,ReadAsEmpty" gives a read group of 3, which has two bits, and
        /// throws.
        /// </summary>
        private static SyncOptions ParseModes(string modes, int[] defaults)
        {
            SyncOptions options = new SyncOptions(0);
            options.ParseModeList(modes);
            int readMode = options.GetReadMode();
            if (readMode == 0)
            {
                options.optionBits |= defaults[0];
            }
            else if (SyncOptions.CountBits(readMode) > 1)
            {
                throw ErrorFactory.q("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.", new object[0]);
            }
            int updateMode = options.GetUpdateMode();
            if (updateMode == 0)
            {
                options.optionBits |= defaults[1];
            }
            else if (SyncOptions.CountBits(updateMode) > 1)
            {
                throw ErrorFactory.q("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.", new object[0]);
            }
            int insertMode = options.GetInsertMode();
            if (insertMode == 0)
            {
                options.optionBits |= defaults[2];
            }
            else if (SyncOptions.CountBits(insertMode) > 1)
            {
                throw ErrorFactory.q("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.", new object[0]);
            }
            return options;
        }
        /// <summary>
        /// Each pass clears the lowest set bit, so the loop runs once per set bit: 3 becomes 2,
        /// then 0, returning 2.
        /// </summary>
        private static int CountBits(int bits)
        {
            int num = 0;
            while (bits != 0)
            {
                num++;
                bits &= bits - 1;
            }
            return num;
        }
        public void ParseModeList(string modes)
        {
            string[] array = StringUtil.FN(modes, true, ',');
            foreach (string mode in array)
            {
                this.AddMode(mode);
            }
        }
        private void AddMode(string mode)
        {
            // Upper-casing makes the names case-insensitive, while the error message quotes the
            // original spelling. Repeating a name ORs the same bit again, so duplicates pass the
            // one-mode check.
            string text = mode.ToUpper();
            if (!SyncOptions.m_stringModeToIntMapping.ContainsKey(text))
            {
                string category = "ConnectionException";
                string format = "Unknown mode encountered: [{0}]";
                object[] args = new object[1];
                args[0] = mode;
                throw ErrorFactory.q(category, format, args);
            }
            this.optionBits |= SyncOptions.m_stringModeToIntMapping.GetItem(text);
        }
        /// <summary>
        /// Returns the read group shifted down, so 1 for READASNULL and 2 for READASEMPTY; only its
        /// bit count is checked.
        /// </summary>
        private int GetReadMode()
        {
            return this.optionBits >> 16 & 255;
        }
        private int GetUpdateMode()
        {
            return this.optionBits >> 8 & 255;
        }
        private int GetInsertMode()
        {
            return this.optionBits & 255;
        }
        /// <summary>
        /// Masks with 65280 without shifting, so the key is 256, 512 or 1024, matching the reverse
        /// table's keys.
        /// </summary>
        public string UpdateModeName()
        {
            return SyncOptions.m_intModeToStringMapping.GetItem(this.optionBits & 65280);
        }
        /// <summary>
        /// Insert bits need no shift and match the reverse table's keys directly.
        /// </summary>
        public string InsertModeName()
        {
            return SyncOptions.m_intModeToStringMapping.GetItem(this.optionBits & 255);
        }
    }
}
