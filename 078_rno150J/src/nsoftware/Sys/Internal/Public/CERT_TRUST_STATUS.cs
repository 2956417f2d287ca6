/*
 * Two certificate trust bit masks: one for error status, one for informational status.
 */
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct CERT_TRUST_STATUS
	{
		public int dwErrorStatus;
		public int dwInfoStatus;
	}
}
