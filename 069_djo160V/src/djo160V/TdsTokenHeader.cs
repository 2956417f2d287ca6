/*
 * Plain holder for a token's length, position, type, raw data, offset and count.
 */
using System;

namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsTokenHeader
    {
        public long Length ;
        public long Position;
        public int Type ;
        public byte[] Data;
        public long Offset ;
        public int Count ;
    }
}
#pragma warning restore 1591
