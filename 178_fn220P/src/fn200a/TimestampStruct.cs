using System;

namespace fn200a
{
    /// <summary>Maps timestamp.</summary>
    internal struct TimestampStruct
    {
        /// <summary>Year.</summary>
        public short n;
        /// <summary>Month.</summary>
        public ushort u;
        /// <summary>Day.</summary>
        public ushort t;
        /// <summary>Hour.</summary>
        public ushort M;
        /// <summary>Minute.</summary>
        public ushort x;
        /// <summary>Second.</summary>
        public ushort k;
        /// <summary>Fraction.</summary>
        public UInt32 i;
    }
}
