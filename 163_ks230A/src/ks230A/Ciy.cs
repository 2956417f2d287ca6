/*
 * After a leading int, holds a CERT_CONTEXT pointer, a trust status, an IntPtr, two CiQ pointers
 * and a char pointer.
 */
using System;

namespace ks230A
{
	internal struct Ciy
	{
		public int b;

		public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT* R;

		public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS a;

		public IntPtr T;

		public unsafe CiQ* V;

		public unsafe CiQ* H;

		public unsafe char* u;
	}
}
