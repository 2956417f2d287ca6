using System.Runtime.InteropServices;

namespace fn200a
{
    /// <summary>Maps numeric structure.</summary>
    internal struct NumericStruct
    {
        /// <summary>Precision.</summary>
        public byte g;
        /// <summary>Scale.</summary>
        public byte e;
        /// <summary>Sign.</summary>
        public byte s;

        /// <summary>Value.</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] M;
    }
}
