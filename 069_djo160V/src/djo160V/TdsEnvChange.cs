/*
 * Holds one change entry: its header, a type code, and the new and old value bytes, each with a
 * byte-sized length.
 */
using System;

namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsEnvChange
    {
        public TdsTokenHeader Header;
        public short Type;
        public byte NewValueLength;
        public byte[] NewValue ;
        public byte OldValueLength;
        public byte[] OldValue ;
    }
}
#pragma warning restore 1591
