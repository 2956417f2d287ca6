namespace AccessDataProvider
{
    /// <summary>
    /// Adds no instance fields to CodeTable, so every instance reads the same two static tables and
    /// differs only in what the base class holds.
    /// </summary>
    internal class AnsiCodeMap : CodeTable
    {
        /// <summary>
        /// Internal and empty, so instances can only be created inside this assembly, and no
        /// per-instance table setup happens here.
        /// </summary>
        internal AnsiCodeMap() { }
        protected override CodeEntry LookupEntry(char a)
        {
            int d;
            CodeEntry g;
            bool f = a > 255;
            if (!f)
            {
                {
                    g = SingleByteTable.singleByteEntries[(int)a];
                }
            }
            else
            {
                {
                    d = CodeTable.ToCode(a) - CodeTable.ToCode('\u0100');
                    // Reading this field requires WideCharTable's static initializer, and with it
                    // the LoadTable call, to have finished first.
                    g = WideCharTable.wideEntries[d];
                }
            }
            // The entry is returned exactly as the table holds it; this method adds no null check
            // and no fallback.
            return g;
        }
        /// <summary>
        /// Created during AnsiCodeMap's static initialization, before TableResource is assigned,
        /// because static field initializers run in declaration order. The constructor shown reads
        /// neither table, so that order does not matter to it.
        /// </summary>
        internal static AnsiCodeMap Default2 = new AnsiCodeMap();
        private static string TableResource = "codes.ansi";
        /// <summary>
        /// Holds the inline data for chars 0 to 255 and the table built from it. This keeps that
        /// work apart from the resource load in WideCharTable.
        /// </summary>
        private sealed class SingleByteTable
        {
            private static byte[][] rawCodes = new byte[][]
            {
                new byte[] { 88 },
                new byte[] { 85, 51 },
                new byte[] { 85, 52 },
                new byte[] { 85, 53 },
                new byte[] { 85, 54 },
                new byte[] { 85, 55 },
                new byte[] { 85, 56 },
                new byte[] { 85, 57 },
                new byte[] { 85, 65 },
                new byte[] { 83, 55, 48, 53 },
                new byte[] { 83, 55, 48, 54 },
                new byte[] { 83, 55, 48, 55 },
                new byte[] { 83, 55, 48, 56 },
                new byte[] { 83, 55, 48, 57 },
                new byte[] { 85, 66 },
                new byte[] { 85, 67 },
                new byte[] { 85, 68 },
                new byte[] { 85, 69 },
                new byte[] { 85, 70 },
                new byte[] { 85, 49, 48 },
                new byte[] { 85, 49, 49 },
                new byte[] { 85, 49, 50 },
                new byte[] { 85, 49, 51 },
                new byte[] { 85, 49, 52 },
                new byte[] { 85, 49, 53 },
                new byte[] { 85, 49, 54 },
                new byte[] { 85, 49, 55 },
                new byte[] { 85, 49, 56 },
                new byte[] { 85, 49, 57 },
                new byte[] { 85, 49, 65 },
                new byte[] { 85, 49, 66 },
                new byte[] { 85, 49, 67 },
                new byte[] { 83, 55, 48, 50 },
                new byte[] { 83, 55, 49, 67 },
                new byte[] { 83, 55, 49, 68 },
                new byte[] { 83, 55, 49, 70 },
                new byte[] { 83, 55, 50, 49 },
                new byte[] { 83, 55, 50, 51 },
                new byte[] { 83, 55, 50, 53 },
                new byte[] { 85, 56, 48 },
                new byte[] { 83, 55, 50, 55 },
                new byte[] { 83, 55, 50, 65 },
                new byte[] { 83, 55, 50, 68 },
                new byte[] { 83, 56, 48, 51 },
                new byte[] { 83, 55, 50, 70 },
                new byte[] { 85, 56, 50 },
                new byte[] { 83, 55, 51, 51 },
                new byte[] { 83, 55, 51, 53 },
                new byte[] { 83, 68, 49, 55 },
                new byte[] { 83, 68, 49, 57 },
                new byte[] { 83, 68, 49, 65 },
                new byte[] { 83, 68, 49, 66 },
                new byte[] { 83, 68, 49, 67 },
                new byte[] { 83, 68, 49, 68 },
                new byte[] { 83, 68, 49, 69 },
                new byte[] { 83, 68, 49, 70 },
                new byte[] { 83, 68, 50, 48 },
                new byte[] { 83, 68, 50, 49 },
                new byte[] { 83, 55, 51, 55 },
                new byte[] { 83, 55, 51, 65 },
                new byte[] { 83, 56, 48, 69 },
                new byte[] { 83, 56, 49, 50 },
                new byte[] { 83, 56, 49, 52 },
                new byte[] { 83, 55, 51, 67 },
                new byte[] { 83, 55, 51, 69 },
                new byte[] { 83, 69, 48, 50 },
                new byte[] { 83, 69, 48, 57 },
                new byte[] { 83, 69, 48, 65 },
                new byte[] { 83, 69, 49, 65 },
                new byte[] { 83, 69, 50, 49 },
                new byte[] { 83, 69, 50, 51 },
                new byte[] { 83, 69, 50, 53 },
                new byte[] { 83, 69, 50, 67 },
                new byte[] { 83, 69, 51, 50 },
                new byte[] { 83, 69, 51, 53 },
                new byte[] { 83, 69, 51, 54 },
                new byte[] { 83, 69, 52, 56 },
                new byte[] { 83, 69, 53, 49 },
                new byte[] { 83, 69, 55, 48 },
                new byte[] { 83, 69, 55, 67 },
                new byte[] { 83, 69, 55, 69 },
                new byte[] { 83, 69, 56, 57 },
                new byte[] { 83, 69, 56, 65 },
                new byte[] { 83, 69, 57, 49 },
                new byte[] { 83, 69, 57, 57 },
                new byte[] { 83, 69, 57, 70 },
                new byte[] { 83, 69, 65, 50 },
                new byte[] { 83, 69, 65, 52 },
                new byte[] { 83, 69, 65, 54 },
                new byte[] { 83, 69, 65, 55 },
                new byte[] { 83, 69, 65, 57 },
                new byte[] { 83, 55, 51, 70 },
                new byte[] { 83, 55, 52, 49 },
                new byte[] { 83, 55, 52, 50 },
                new byte[] { 83, 55, 52, 51 },
                new byte[] { 83, 55, 52, 52 },
                new byte[] { 83, 55, 52, 56 },
                new byte[] { 83, 69, 48, 50 },
                new byte[] { 83, 69, 48, 57 },
                new byte[] { 83, 69, 48, 65 },
                new byte[] { 83, 69, 49, 65 },
                new byte[] { 83, 69, 50, 49 },
                new byte[] { 83, 69, 50, 51 },
                new byte[] { 83, 69, 50, 53 },
                new byte[] { 83, 69, 50, 67 },
                new byte[] { 83, 69, 51, 50 },
                new byte[] { 83, 69, 51, 53 },
                new byte[] { 83, 69, 51, 54 },
                new byte[] { 83, 69, 52, 56 },
                new byte[] { 83, 69, 53, 49 },
                new byte[] { 83, 69, 55, 48 },
                new byte[] { 83, 69, 55, 67 },
                new byte[] { 83, 69, 55, 69 },
                new byte[] { 83, 69, 56, 57 },
                new byte[] { 83, 69, 56, 65 },
                new byte[] { 83, 69, 57, 49 },
                new byte[] { 83, 69, 57, 57 },
                new byte[] { 83, 69, 57, 70 },
                new byte[] { 83, 69, 65, 50 },
                new byte[] { 83, 69, 65, 52 },
                new byte[] { 83, 69, 65, 54 },
                new byte[] { 83, 69, 65, 55 },
                new byte[] { 83, 69, 65, 57 },
                new byte[] { 83, 55, 52, 65 },
                new byte[] { 83, 55, 52, 67 },
                new byte[] { 83, 55, 52, 69 },
                new byte[] { 83, 55, 53, 48 },
                new byte[] { 85, 49, 68 },
                new byte[] { 73, 67, 70, 65, 44, 49, 68 },
                new byte[] { 73, 67, 70, 65, 44, 49, 69 },
                new byte[] { 73, 67, 70, 65, 44, 49, 70 },
                new byte[] { 73, 67, 70, 65, 44, 50, 48 },
                new byte[] { 73, 67, 70, 65, 44, 50, 49 },
                new byte[] { 73, 67, 70, 65, 44, 50, 50 },
                new byte[] { 73, 67, 70, 65, 44, 50, 51 },
                new byte[] { 73, 67, 70, 65, 44, 50, 52 },
                new byte[] { 73, 67, 70, 65, 44, 50, 53 },
                new byte[] { 73, 67, 70, 65, 44, 50, 54 },
                new byte[] { 73, 67, 70, 65, 44, 50, 55 },
                new byte[] { 73, 67, 70, 65, 44, 50, 56 },
                new byte[] { 73, 67, 70, 65, 44, 50, 57 },
                new byte[] { 73, 67, 70, 65, 44, 50, 65 },
                new byte[] { 73, 67, 70, 65, 44, 50, 66 },
                new byte[] { 73, 67, 70, 65, 44, 50, 67 },
                new byte[] { 73, 67, 70, 65, 44, 50, 68 },
                new byte[] { 73, 67, 70, 65, 44, 50, 69 },
                new byte[] { 73, 67, 70, 65, 44, 50, 70 },
                new byte[] { 73, 67, 70, 65, 44, 51, 48 },
                new byte[] { 73, 67, 70, 65, 44, 51, 49 },
                new byte[] { 73, 67, 70, 65, 44, 51, 50 },
                new byte[] { 73, 67, 70, 65, 44, 51, 51 },
                new byte[] { 73, 67, 70, 65, 44, 51, 52 },
                new byte[] { 73, 67, 70, 65, 44, 51, 53 },
                new byte[] { 73, 67, 70, 65, 44, 51, 54 },
                new byte[] { 73, 67, 70, 65, 44, 51, 55 },
                new byte[] { 73, 67, 70, 65, 44, 51, 56 },
                new byte[] { 73, 67, 70, 65, 44, 51, 57 },
                new byte[] { 73, 67, 70, 65, 44, 51, 65 },
                new byte[] { 73, 67, 70, 65, 44, 51, 66 },
                new byte[] { 73, 67, 70, 65, 44, 51, 67 },
                new byte[] { 83, 55, 48, 52 },
                new byte[] { 83, 55, 53, 49 },
                new byte[] { 83, 55, 57, 55 },
                new byte[] { 83, 55, 57, 56 },
                new byte[] { 83, 55, 57, 57 },
                new byte[] { 83, 55, 57, 65 },
                new byte[] { 83, 55, 53, 50 },
                new byte[] { 83, 65, 48, 54 },
                new byte[] { 83, 55, 53, 51 },
                new byte[] { 83, 65, 48, 55 },
                new byte[] { 73, 69, 48, 50, 44, 51 },
                new byte[] { 83, 56, 49, 56 },
                new byte[] { 83, 65, 48, 56 },
                new byte[] { 88 },
                new byte[] { 83, 65, 48, 57 },
                new byte[] { 83, 55, 53, 52 },
                new byte[] { 83, 65, 48, 65 },
                new byte[] { 83, 56, 49, 55 },
                new byte[] { 83, 68, 49, 65 },
                new byte[] { 83, 68, 49, 66 },
                new byte[] { 83, 55, 53, 53 },
                new byte[] { 83, 65, 48, 66 },
                new byte[] { 83, 65, 48, 67 },
                new byte[] { 83, 65, 48, 68 },
                new byte[] { 83, 55, 53, 54 },
                new byte[] { 83, 68, 49, 57 },
                new byte[] { 73, 69, 55, 67, 44, 51 },
                new byte[] { 83, 56, 49, 65 },
                new byte[] { 73, 68, 49, 56, 44, 67, 69 },
                new byte[] { 73, 68, 49, 56, 44, 68, 54 },
                new byte[] { 73, 68, 49, 66, 44, 68, 69 },
                new byte[] { 83, 55, 53, 55 },
                new byte[] { 73, 69, 48, 50, 44, 70 },
                new byte[] { 73, 69, 48, 50, 44, 69 },
                new byte[] { 73, 69, 48, 50, 44, 49, 50 },
                new byte[] { 73, 69, 48, 50, 44, 49, 57 },
                new byte[] { 73, 69, 48, 50, 44, 49, 51 },
                new byte[] { 73, 69, 48, 50, 44, 49, 65 },
                new byte[] { 83, 69, 48, 50, 48, 69, 50, 49 },
                new byte[] { 73, 69, 48, 65, 44, 49, 67 },
                new byte[] { 73, 69, 50, 49, 44, 70 },
                new byte[] { 73, 69, 50, 49, 44, 69 },
                new byte[] { 73, 69, 50, 49, 44, 49, 50 },
                new byte[] { 73, 69, 50, 49, 44, 49, 51 },
                new byte[] { 73, 69, 51, 50, 44, 70 },
                new byte[] { 73, 69, 51, 50, 44, 69 },
                new byte[] { 73, 69, 51, 50, 44, 49, 50 },
                new byte[] { 73, 69, 51, 50, 44, 49, 51 },
                new byte[] { 73, 69, 49, 65, 44, 54, 56 },
                new byte[] { 73, 69, 55, 48, 44, 49, 57 },
                new byte[] { 73, 69, 55, 67, 44, 70 },
                new byte[] { 73, 69, 55, 67, 44, 69 },
                new byte[] { 73, 69, 55, 67, 44, 49, 50 },
                new byte[] { 73, 69, 55, 67, 44, 49, 57 },
                new byte[] { 73, 69, 55, 67, 44, 49, 51 },
                new byte[] { 83, 56, 49, 67 },
                new byte[] { 73, 69, 55, 67, 44, 50, 49 },
                new byte[] { 73, 69, 57, 70, 44, 70 },
                new byte[] { 73, 69, 57, 70, 44, 69 },
                new byte[] { 73, 69, 57, 70, 44, 49, 50 },
                new byte[] { 83, 69, 57, 70, 48, 69, 50, 49 },
                new byte[] { 73, 69, 65, 55, 44, 69 },
                new byte[] { 83, 69, 57, 57, 48, 69, 50, 67 },
                new byte[] { 83, 69, 57, 49, 48, 69, 57, 49 },
                new byte[] { 73, 69, 48, 50, 44, 70 },
                new byte[] { 73, 69, 48, 50, 44, 69 },
                new byte[] { 73, 69, 48, 50, 44, 49, 50 },
                new byte[] { 73, 69, 48, 50, 44, 49, 57 },
                new byte[] { 73, 69, 48, 50, 44, 49, 51 },
                new byte[] { 73, 69, 48, 50, 44, 49, 65 },
                new byte[] { 83, 69, 48, 50, 48, 69, 50, 49 },
                new byte[] { 73, 69, 48, 65, 44, 49, 67 },
                new byte[] { 73, 69, 50, 49, 44, 70 },
                new byte[] { 73, 69, 50, 49, 44, 69 },
                new byte[] { 73, 69, 50, 49, 44, 49, 50 },
                new byte[] { 73, 69, 50, 49, 44, 49, 51 },
                new byte[] { 73, 69, 51, 50, 44, 70 },
                new byte[] { 73, 69, 51, 50, 44, 69 },
                new byte[] { 73, 69, 51, 50, 44, 49, 50 },
                new byte[] { 73, 69, 51, 50, 44, 49, 51 },
                new byte[] { 73, 69, 49, 65, 44, 54, 56 },
                new byte[] { 73, 69, 55, 48, 44, 49, 57 },
                new byte[] { 73, 69, 55, 67, 44, 70 },
                new byte[] { 73, 69, 55, 67, 44, 69 },
                new byte[] { 73, 69, 55, 67, 44, 49, 50 },
                new byte[] { 73, 69, 55, 67, 44, 49, 57 },
                new byte[] { 73, 69, 55, 67, 44, 49, 51 },
                new byte[] { 83, 56, 49, 68 },
                new byte[] { 73, 69, 55, 67, 44, 50, 49 },
                new byte[] { 73, 69, 57, 70, 44, 70 },
                new byte[] { 73, 69, 57, 70, 44, 69 },
                new byte[] { 73, 69, 57, 70, 44, 49, 50 },
                new byte[] { 83, 69, 57, 70, 48, 69, 50, 49 },
                new byte[] { 73, 69, 65, 55, 44, 69 },
                new byte[] { 83, 69, 57, 57, 48, 69, 50, 67 },
                new byte[] { 73, 69, 65, 55, 44, 49, 51 }
            };
            /// <summary>
            /// Must stay declared after rawCodes. Static initializers run in textual order, so if
            /// the two were swapped, BuildTable would receive a null array.
            /// </summary>
            internal static CodeEntry[] singleByteEntries = CodeTable.BuildTable(rawCodes, '\0', '\u00ff');
        }
        /// <summary>
        /// Contains only the resource-loaded table, so its initializer runs independently of
        /// SingleByteTable's.
        /// </summary>
        private sealed class WideCharTable
        {
            internal static CodeEntry[] wideEntries = CodeTable.LoadTable(TableResource, '\u0100', '\uffff');
        }
    }
}
