/*
 * Plain holder for a value's user type, flags, maximum and actual length, code page and type id.
 */
using System;

namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsTypeInfo
    {
        public short UserType;
        public short Flags;
        public int MaxLength;
        public int Length;
        public short CodePage;
        public byte TypeId;
    }
}
#pragma warning restore 1591
