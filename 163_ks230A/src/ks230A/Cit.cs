/*
 * Holds just two internal int fields, r and Q.
 */
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal struct Cit
	{
		internal int r;

		internal int Q;
	}
}
