/*
 * Pairs an unsigned integer with an embedded CiQ value.
 */
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal struct CiN
	{
		public uint u;

		public CiQ eum;
	}
}
