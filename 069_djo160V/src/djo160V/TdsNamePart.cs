/*
 * Holds one name part: a type, a length, and its raw bytes, which are null until set.
 */
using System;

namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsNamePart
    {
        public short Type = 0;
        public long Length = 0;
        public byte[] Data = null;
    }
}
#pragma warning restore 1591
