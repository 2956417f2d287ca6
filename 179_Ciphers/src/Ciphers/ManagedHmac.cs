/*
 * HMAC variant built on a second fixed hash name, constructed in the same way as HmacProvider, so
 * a null key becomes an empty key. Its static helpers seek a stream or look up a certificate only
 * when a XOR of two trailing arguments matches a set value; otherwise they return one of their
 * inputs unchanged.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

namespace Ciphers
{
  internal sealed class ManagedHmac : HmacBase
  {
    public ManagedHmac() : this((byte[])null)
    {
    }

    public ManagedHmac(byte[] rgbKey) : base(StringTable.DecodeString(1115148173, 5, null), rgbKey)
    {
    }

    [SecuritySafeCritical]
    static ManagedHmac()
    {
      ResourceProvider.RegisterResourceResolver();
    }

    [SecuritySafeCritical]
    internal static long SeekStream<TStream>(TStream stream, long offset, SeekOrigin origin, char check, short key) where TStream : Stream
    {
      // Seeks only when key XOR check equals 44 and returns the new position; otherwise it returns
      // offset without touching the stream.
      if ((key ^ check) - 44 != 0)
      {
        return offset;
      }
      return stream.Seek(offset, origin);
    }

    [SecuritySafeCritical]
    internal static IntPtr FindCertificate<TSubject>(IntPtr store, TSubject subject, byte[] thumbprint, bool exact, char first, char second) where TSubject : class
    {
      // Searches store through the certificate library only when second XOR first equals 114;
      // otherwise it returns store itself. subject is cast to string, so a non-null subject that
      // is not a string throws InvalidCastException.
      if ((second ^ first) - 114 != 0)
      {
        return store;
      }
      return nsoftware.Sys.Internal.Public.CertLib.FindCert(store, (string)(object)subject, thumbprint, exact);
    }

    /// <summary>
    /// Auto layout lets the runtime order these fields; the struct has no behavior of its own.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct WorkBuffer
    {
      internal uint[] words;

      internal byte[] bytes;

      internal int count;

      internal long position;
    }
  }
}
