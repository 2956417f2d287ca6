/*
 * A four-field struct holding a trust status and a double pointer to CiS.
 */
using nsoftware.Sys.Internal.Public;

namespace ks230A
{
	internal struct CiH
	{
		public int S;

		public CERT_TRUST_STATUS v;

		public int E;

		public unsafe CiS** W;
	}
}
