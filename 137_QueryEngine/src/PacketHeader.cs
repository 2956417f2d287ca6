/*
 * Three byte fields followed by a 16-byte array marshaled inline, so the unmanaged form holds 19
 * bytes of fields.
 */
namespace QueryEngine {
	using System;
	using System.Runtime.InteropServices;

    internal struct PacketHeader {
		public byte Version;
        public byte Type;
        public byte Flags;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=16)]
		public byte[] Data;
	}

}
