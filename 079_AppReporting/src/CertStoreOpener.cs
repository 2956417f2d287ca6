/*
 * Opens a certificate store by passing 10 as the provider argument to WinSSL.CertOpenStore, and
 * returns the native handle. A zero handle throws CodedMessageBase code 271 with the formatted
 * last OS error.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace App.Reporting {
  internal sealed class CertStoreOpener {
    internal static IntPtr OpenCertStore(int flags, string storeName) {
      IntPtr store = WinSSL.CertOpenStore(10, 0, IntPtr.Zero, flags, storeName);
      if (store == IntPtr.Zero) {
        string message = "Cannot open certificate store: " + NSSystem.FormatLastError();
        throw new CodedMessageBase(271, message);
      }
      IntPtr result = store;
      return result;
    } // OpenCertStore
  } // CertStoreOpener
} // ns
