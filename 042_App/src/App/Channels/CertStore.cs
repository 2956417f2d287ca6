/*
 * Opens a named system certificate store through CertOpenStore and returns its handle; a zero
 * handle becomes a SecureChannelException carrying the last system error text.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace App.Channels
{
	internal sealed class CertStore
	{
		private const int CERT_STORE_PROV_SYSTEM = 10;

		internal static IntPtr OpenCertStore(int pCertStoreType, String pMyCertStoreName)
		{
            IntPtr loVoid = WinSSL.CertOpenStore(CERT_STORE_PROV_SYSTEM, 0, IntPtr.Zero, pCertStoreType, pMyCertStoreName);

			if (loVoid == IntPtr.Zero)
			{
				String lsMessage = "Cannot open certificate store: " + NSSystem.FormatLastError();
				SecureChannelException nqe = new SecureChannelException(271, lsMessage);
				throw nqe;
			}

			return loVoid;
		}
	}

}
