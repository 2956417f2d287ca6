/*
 * Two bitmask words that report trust errors and informational status.
 */
using System.Windows.Forms;

namespace nsoftware.Sys.Internal.Public
{
	internal struct CERT_TRUST_STATUS
	{
		public int dwErrorStatus;
		public int dwInfoStatus;
	}
}
