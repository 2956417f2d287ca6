/*
 * Opens a named system certificate store with the given flags, returning its native handle or
 * throwing an InternalException that includes the last system error.
 */
using System;
using System.Security;
using nsoftware.Sys.Internal.Public;
namespace nsoftware.Sys.Internal.Public {
 internal sealed  class CertStoreUtil {
  internal static  IntPtr OpenSystemStore(int flags, string storeName) {
    IntPtr ret = WinSSL.CertOpenStore(10,0,IntPtr.Zero,flags,storeName);
    // A zero handle means the native open failed.
    if(ret == IntPtr.Zero){
      string ex = "Cannot open certificate store: " + NSSystem.FormatLastError();
      throw new InternalException(271, ex);
    }
    return ret;
  }
 }
}
