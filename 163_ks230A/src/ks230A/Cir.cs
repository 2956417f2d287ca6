/*
 * A byte pointer, an int and a pointer to a CRYPT_BLOB.
 */
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal struct Cir
	{
		internal unsafe byte* t;

		internal int U;

		internal unsafe CRYPT_BLOB* A;
	}
}
