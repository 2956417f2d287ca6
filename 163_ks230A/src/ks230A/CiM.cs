/*
 * Fourteen fields of unsigned integers and native pointers, including a double pointer to
 * CERT_CONTEXT entries; the pointer fields need an unsafe context.
 */
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal struct CiM
	{
		public uint t;

		public uint r;

		public unsafe CERT_CONTEXT** f;

		public unsafe void* k;

		public uint E;

		public unsafe void** I;

		public uint K;

		public unsafe uint* p;

		public int b;

		public int u;

		public int euj;

		public uint o;

		public uint euk;

		public uint c;
	}
}
