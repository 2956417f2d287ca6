using System;
using nsoftware.Sys.Internal.Public;

namespace ralriRen
{
	/// <summary>
	/// This class provides static methods to access a pointer to the windows certificate store.
	/// </summary>
	internal sealed class fTd
	{
		/// <summary>
		/// Opens a store with store provider 10 and no crypt provider handle. The caller owns the
		/// returned handle and must close it.
		/// </summary>
		internal static IntPtr L(int flags, string storeName)
		{
			IntPtr hCertStore = nsoftware.Sys.Internal.Public.WinSSL.CertOpenStore(10, 0, IntPtr.Zero, flags, storeName);
			// A zero handle means the open failed, so the last Win32 error is read right away,
			// before any other call can overwrite it.
			if (hCertStore == IntPtr.Zero)
			{
				string msg = "Cannot open certificate store: " + NSSystem.FormatLastError();
				throw new Boo(271, msg);
			}
			IntPtr result = hCertStore;
			return result;

		}
	}
}
