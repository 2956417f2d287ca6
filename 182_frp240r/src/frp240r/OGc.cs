/*
 * Base for protocol messages. A subclass supplies its type (AK), an encoding name (Dy) and a body
 * decoder (TH). f runs these in order and stores the resulting payload. Static helpers read and
 * write big-endian integers, and reorder Guid bytes. Instance helpers convert strings using the
 * stored encoding name.
 */
using System;
using System.Text;

#nullable disable
namespace frp240r
{
  internal abstract class OGc
  {
    protected internal static byte[] x = new byte[1];
    private byte[] payload;
    private string encodingName;

    public abstract MessageType AK();

    protected internal abstract string Dy(YJS connection);

    protected internal abstract byte[] TH(byte[] data, YJS connection);

    private string ResolveEncoding(YJS connection)
    {
      string encoding = this.Dy(connection);
      return encoding;
    }

    public byte[] c() => this.payload;

    public string E() => this.encodingName;

    public void f(byte[] data, YJS connection)
    {
      // The encoding must be resolved before TH runs, because a decoder that calls q, E or P
      // relies on encodingName.
      this.encodingName = this.ResolveEncoding(connection);
      this.payload = this.TH(data, connection);
    }

    /// <summary>
    /// Reads four bytes as a big-endian int; 00 00 01 02 gives 258.
    /// </summary>
    internal static int t(byte[] data, int offset) => ((int) data[offset] & (int) byte.MaxValue) << 24 | ((int) data[offset + 1] & (int) byte.MaxValue) << 16 | ((int) data[offset + 2] & (int) byte.MaxValue) << 8 | (int) data[offset + 3] & (int) byte.MaxValue;

    /// <summary>
    /// Same as t, but the result is a long, so FF FF FF FF gives 4294967295 instead of -1.
    /// </summary>
    internal static long k(byte[] data, int offset) => ((long) data[offset] & (long) byte.MaxValue) << 24 | ((long) data[offset + 1] & (long) byte.MaxValue) << 16 | ((long) data[offset + 2] & (long) byte.MaxValue) << 8 | (long) data[offset + 3] & (long) byte.MaxValue;

    protected internal static int u(JMJ<byte[]> parts, byte[] part)
    {
      parts.Add(part);
      return part.Length;
    }

    /// <summary>
    /// Like u, but passes index 0 to parts.q and returns the part's length.
    /// </summary>
    protected internal static int Y(JMJ<byte[]> parts, byte[] part)
    {
      parts.q(0, part);
      return part.Length;
    }

    protected internal static byte[] Y(Guid value)
    {
      // Guid.ToByteArray stores the first three fields little-endian. Reversing bytes 0–3, 4–5 and
      // 6–7 yields big-endian order; the last eight bytes keep their order.
      byte[] byteArray = value.ToByteArray();
      return new byte[16]
      {
        byteArray[3],
        byteArray[2],
        byteArray[1],
        byteArray[0],
        byteArray[5],
        byteArray[4],
        byteArray[7],
        byteArray[6],
        byteArray[8],
        byteArray[9],
        byteArray[10],
        byteArray[11],
        byteArray[12],
        byteArray[13],
        byteArray[14],
        byteArray[15]
      };
    }

    /// <summary>
    /// Writes the value as eight big-endian bytes, most significant first.
    /// </summary>
    protected internal static byte[] L(long value) => new byte[8]
    {
      (byte) (value >> 56),
      (byte) (value >> 48),
      (byte) (value >> 40),
      (byte) (value >> 32),
      (byte) (value >> 24),
      (byte) (value >> 16),
      (byte) (value >> 8),
      (byte) value
    };

    protected internal static byte[] t(int value) => new byte[4]
    {
      (byte) (value >> 24),
      (byte) (value >> 16),
      (byte) (value >> 8),
      (byte) value
    };

    protected internal static byte[] V(short value) => new byte[2]
    {
      (byte) ((int) value >> 8),
      (byte) value
    };

    /// <summary>
    /// Two bytes read big-endian and cast to short, so FF FE gives -2.
    /// </summary>
    protected internal static short R(byte[] data, int offset) => (short) (((int) data[offset] & (int) byte.MaxValue) << 8 | (int) data[offset + 1] & (int) byte.MaxValue);

    internal static long h(byte[] data, int offset) => ((long) data[offset] & (long) byte.MaxValue) << 56 | ((long) data[offset + 1] & (long) byte.MaxValue) << 48 | ((long) data[offset + 2] & (long) byte.MaxValue) << 40 | ((long) data[offset + 3] & (long) byte.MaxValue) << 32 | ((long) data[offset + 4] & (long) byte.MaxValue) << 24 | ((long) data[offset + 5] & (long) byte.MaxValue) << 16 | ((long) data[offset + 6] & (long) byte.MaxValue) << 8 | (long) data[offset + 7] & (long) byte.MaxValue;

    protected internal byte[] q(string value)
    {
      try
      {
        // Encoding.GetEncoding throws for an unknown name; the catch rethrows that exception
        // unchanged.
        return Encoding.GetEncoding(this.encodingName).GetBytes(value);
      }
      catch (Exception)
      {
        throw;
      }
    }

    protected internal byte[] E(string value)
    {
      try
      {
        return Encoding.GetEncoding(this.encodingName).GetBytes(value);
      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Decodes count bytes from offset with the encoding named by encodingName.
    /// </summary>
    protected internal string P(byte[] data, int offset, int count) => Encoding.GetEncoding(this.encodingName).GetString(data, offset, count);

    /// <summary>
    /// Reverses the range in place, so 01 02 03 becomes 03 02 01. A count of 0 or 1 leaves the data
    /// unchanged.
    /// </summary>
    protected internal static void u(byte[] data, int offset, int count)
    {
      int index1 = offset;
      int index2 = offset + count - 1;
      while (index2 > index1)
      {
        byte num = data[index2];
        data[index2] = data[index1];
        data[index1] = num;
        --index2;
        ++index1;
      }
    }

    public override string ToString() => this.AK().ToString();
  }
}
