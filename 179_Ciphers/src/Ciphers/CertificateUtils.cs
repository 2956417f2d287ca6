/*
 * Static helpers that report whether a certificate extension is marked critical and parse a
 * string-typed value as an unsigned integer, plus a small byte-array holder. The static
 * constructor registers the resource resolver before any member runs.
 */
using System;
using System.Security;

#nullable disable
namespace Ciphers
{
  internal sealed class CertificateUtils : BlockWriter
  {
    [SecuritySafeCritical]
    static CertificateUtils()
    {
      ResourceProvider.RegisterResourceResolver();
    }

    [SecuritySafeCritical]
    internal static bool TryGetCriticalExtension(IntPtr extension, short reserved1, short reserved2)
    {
      return nsoftware.Sys.Internal.Public.CertLib.GetExtensionCritical(extension);
    }

    [SecuritySafeCritical]
    internal static uint ParseUInt<T>(T value, int reserved1, int reserved2) where T : class
    {
      // The double cast needs T to be string at run time; any other class throws
      // InvalidCastException.
      return uint.Parse((string)(object)value);
    }

    internal sealed class ByteBuffer2
    {
      internal byte[] Data;

      internal ByteBuffer2()
      {
      }
    }
  }
}
