/*
 * Holds narrow and wide character pointers, three ints and an embedded CRYPT_BLOB.
 */
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal struct Cik
	{
		public int S;

		public unsafe sbyte* g;

		public unsafe char* t;

		public int c;

		public int P;

		public CRYPT_BLOB y;
	}
}
