/*
 * Holds one table token's header, name, column count, flags and QjV column entries.
 */
using System;

namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsTableToken
    {
        public TdsTokenHeader Header;
        public string Name;
        public short Count;
        public short Flags;
        public QjV[] Columns;
        /// <summary>
        /// True when bit 0x02 of Flags is set: Flags 3 gives true, Flags 1 gives false.
        /// </summary>
        public bool IsBrowse()
        {
            bool browse = (0x02 & Flags) > 0;
            return browse;
        }
    }
}
#pragma warning restore 1591
