/*
 * IPv6 socket address with one-byte packing, so 2 + 4 + 16 + 4 makes 26 bytes with no padding.
 */
namespace nsoftware.Sys.Internal.Public {
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct ipv6_address_ex {
        
        public short Port;
        
        public int FlowInfo;
        
        /// <summary>
        /// SizeConst=16 places the sixteen address bytes inline in the structure rather than behind
        /// a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
        public byte[] Address;
        
        public uint ScopeID;
    }
}
