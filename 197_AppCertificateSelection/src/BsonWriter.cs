/*
 * Accumulates BSON primitives in a ByteBuffer. Integers are written little-endian and strings as
 * UTF-8. Every write ends in WriteBytes, which turns a buffer IOException into a new IOException,
 * and ToArray returns the accumulated bytes.
 */
using System;
using System.IO;
using System.Text;

namespace App.CertificateSelection
{
  internal sealed class BsonWriter
  {
    private ByteBuffer buffer;

    public BsonWriter()
    {
      buffer = new ByteBuffer();
    }

    public void WriteByte(int value)
    {
      byte[] bytes = new byte[1];
      bytes[0] = (byte)(0xFF & value);
      WriteBytes(bytes);
    }

    /// <summary>
    /// Low byte first: 0x01020304 becomes 04 03 02 01.
    /// </summary>
    public void WriteInt32(int value)
    {
      byte[] bytes = new byte[4];
      bytes[0] = (byte)(0xFF & value);
      bytes[1] = (byte)(0xFF & value >> 8);
      bytes[2] = (byte)(0xFF & value >> 16);
      bytes[3] = (byte)(0xFF & value >> 24);
      WriteBytes(bytes);
    }

    public void WriteInt64(long value)
    {
      byte[] bytes = new byte[8];
      bytes[0] = (byte)(0xFFL & value);
      bytes[1] = (byte)(0xFFL & value >> 8);
      bytes[2] = (byte)(0xFFL & value >> 16);
      bytes[3] = (byte)(0xFFL & value >> 24);
      bytes[4] = (byte)(0xFFL & value >> 32);
      bytes[5] = (byte)(0xFFL & value >> 40);
      bytes[6] = (byte)(0xFFL & value >> 48);
      bytes[7] = (byte)(0xFFL & value >> 56);
      WriteBytes(bytes);
    }

    /// <summary>
    /// A C string is the UTF-8 bytes followed by a 0 terminator, with no length prefix.
    /// </summary>
    public void WriteCString(string value)
    {
      byte[] bytes = EncodeUtf8(value);
      WriteBytes(bytes);
      WriteByte(0);
    }

    /// <summary>
    /// The prefix counts the terminator, so "ab" becomes 03 00 00 00 61 62 00.
    /// </summary>
    public void WriteString(string value)
    {
      byte[] bytes = EncodeUtf8(value);
      WriteInt32(bytes.Length + 1);
      WriteBytes(bytes);
      WriteByte(0);
    }

    public void WriteDouble(double value)
    {
      // BitConverter follows the machine's byte order, so this matches the little-endian integers
      // only on little-endian hosts.
      byte[] bytes = BitConverter.GetBytes(value);
      WriteBytes(bytes);
    }

    public void WriteBytes(byte[] bytes)
    {
      try
      {
        buffer.OK(bytes);
      }
      catch (IOException ex)
      {
        ThrowIOException(ex);
      }
    }

    public byte[] ToArray()
    {
      byte[] bytes = buffer.Y();
      return bytes;
    }

    /// <summary>
    /// Only the message of the original exception is kept; a null exception gives the
    /// CannotWriteBytes message instead.
    /// </summary>
    private void ThrowIOException(Exception ex)
    {
      if (ex != null)
      {
        throw new IOException(ex.Message);
      }
      throw new IOException(ErrorMessages3.CannotWriteBytes);
    }

    internal static byte[] EncodeUtf8(string value)
    {
      byte[] bytes = StringUtil.R(value, "utf-8");
      return bytes;
    }

    internal static int GetUtf8ByteCount(string value)
    {
      int count = Encoding.UTF8.GetByteCount(value);
      return count;
    }
  }
}
