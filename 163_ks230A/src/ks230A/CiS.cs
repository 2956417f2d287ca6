/*
 * Holds a trust status, two ints, and pointers including a double pointer to Ciy.
 */
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal struct CiS
	{
		public int a;

		public CERT_TRUST_STATUS r;

		public int j;

		public unsafe Ciy** b;

		public unsafe void* U;
	}
}
