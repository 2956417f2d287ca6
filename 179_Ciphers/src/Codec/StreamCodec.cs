/*
 * Abstract contract for writing a number into count bytes (Process) and reading it back (Compute),
 * plus a helper creating a certificate context from raw bytes.
 */
using System;
namespace Codec
{
  internal abstract class StreamCodec
  {
    public abstract void Process(long value, byte[] buffer, int offset, int count);
    public abstract long Compute(byte[] buffer, int offset, int count);
    protected StreamCodec()
    {
    }
    internal static IntPtr CreateHandle(int encodingType, byte[] data, int length, int key, short salt)
    {
      return nsoftware.Sys.Internal.Public.WinSSL.CertCreateCertificateContext(encodingType, data, length);
    }
  }
}
