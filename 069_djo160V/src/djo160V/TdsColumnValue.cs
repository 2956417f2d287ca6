/*
 * Pairs a TdsTypeInfo with the raw Data bytes for one value.
 */
using System;

namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsColumnValue
    {
        public   TdsTypeInfo TypeInfo;
        public   byte[] Data;
        /// <summary>
        /// Supplies a fresh TdsTypeInfo, so IsNullable never meets a null TypeInfo on this path.
        /// </summary>
        public TdsColumnValue() : this(new TdsTypeInfo())
        {}
        public TdsColumnValue(TdsTypeInfo typeInfo)
        {
            this.TypeInfo = typeInfo;
        }
        public bool IsNullable()
        {
            // True when bit 0x01 of Flags is set: Flags 3 gives true, Flags 2 gives false.
            return (TypeInfo.Flags & 0x01) > 0;
        }
    }
}
#pragma warning restore 1591
