/*
 * Opens a named certificate store by passing the caller's flags and store name to
 * WinSSL.CertOpenStore and returns the native handle. A zero handle becomes an RfcException2 with
 * code 271 and the last system error text.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace SapConnector
{
    internal sealed class CertStoreOpener
   {
      internal static IntPtr OpenStore(int flags, string storeName)
      {
         IntPtr store = WinSSL.CertOpenStore(10, 0, IntPtr.Zero, flags, storeName);
         if (store == IntPtr.Zero)
         {
            string message = @"Cannot open certificate store: " + NSSystem.FormatLastError();
            throw new RfcException2(271, message);
         }

         return store;
      }
   }
}
