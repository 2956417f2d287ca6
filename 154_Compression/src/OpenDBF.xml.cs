/*
 * A read cursor over a byte array, with position as the next index. Public fields carry column
 * attributes alongside the buffer.
 */
namespace Compression
{
  internal sealed class ByteBufferCursor
  {
    public static readonly byte[] EmptyBuffer = new byte[0];
    public int ordinal;
    public int size;
    public byte[] buffer;
    public int position;
    public short precision;
    public ColumnInfo typeInfo;
    public int columnSize;
    public int nullable;

    public ByteBufferCursor()
    {
      this.buffer = (byte[]) null;
      this.position = 0;
    }

    /// <summary>
    /// Reports false when the buffer is the shared EmptyBuffer instance or position has reached its
    /// end.
    /// </summary>
    public bool HasNextByte()
    {
      bool flag;
      if (this.buffer == ByteBufferCursor.EmptyBuffer)
        flag = false;
      else if (this.position >= this.buffer.Length)
        flag = false;
      else
        flag = true;
      return flag;
    }
  }
}
