/*
 * Eleven fields of unsigned integers and pointers, ending with a pointer to Cia; field order fixes
 * the sequential memory layout.
 */
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal struct Cib
	{
		public uint R;

		public uint l;

		public uint V;

		public unsafe CERT_CONTEXT** a;

		public unsafe void* S;

		public uint T;

		public unsafe void** X;

		public uint eul;

		public uint k;

		public uint C;

		public unsafe Cia* i;
	}
}
