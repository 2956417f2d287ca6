/*
 * Four fields laid out like a 16-byte GUID: a 4-byte value, two 2-byte values and an 8-byte inline
 * array.
 */
namespace QueryEngine {
	using System.Runtime.InteropServices;

	internal struct FileEntryHeader {
		public uint Data1;
        public ushort Data2;
        public ushort Data3;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=8)]
		public byte[] Data4;
	}
}
