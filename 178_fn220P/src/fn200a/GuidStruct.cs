using System;
using System.Runtime.InteropServices;

namespace fn200a
{
    /// <summary>Maps GUID value.</summary>
    internal struct GuidStruct
    {
        /// <summary>First part.</summary>
        public UInt32 d;
        /// <summary>Second part.</summary>
        public ushort s;
        /// <summary>Third part.</summary>
        public ushort R;
        /// <summary>Last bytes.</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] U;
    }
}
