/*
 * Byte-array helpers. CopyRange clamps offset and count into the source's bounds, then Copy
 * allocates exactly count bytes and fills them through cuW.n. ConvertBytes passes a slice through
 * pO and rewraps any failure in an Af labelled "Converter2".
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web;
namespace rxo220u {
     class ByteArrays {
    /// <summary>
    /// The same zero-length instance is returned for every null source.
    /// </summary>
    public static byte[] Empty = new byte[0];
    public static byte[] CopyRange(byte[] source, int offset, int count) {
      byte[] result;
      bool test = !(source == null);
      if (!test) {
        result = Empty;
      } else {
        // For a 10-byte source, offset -3 becomes 0 and count 20 becomes 10. An offset of 12
        // becomes 10, which then forces any count down to 0.
        test = offset >= 0;
        if (!test) {
          offset = 0;
        } else {
          test = offset <= source.Length;
          if (!test) {
            offset = source.Length;
          }
        }
        test = count >= 0;
        if (!test) {
          count = 0;
        }
        test = count <= source.Length - offset;
        if (!test) {
          count = source.Length - offset;
        }
        result = Copy(source, offset, count);
      }
      return result;
    }
    private static byte[] Copy(byte[] source, int offset, int count) {
      byte[] copy = new byte[count];
      cuW.n(source, offset, copy, 0, count);
      byte[] result = copy;
      return result;
    }
    internal static byte[] ConvertBytes(byte[] source, int offset, int count) {
      try {
        return pO.FE(pO.fq(source, offset, count));
      } catch (System.Exception ex) {
        throw new Af("Converter2", pO.Fh(ex), ex);
      }
    }
}
}
