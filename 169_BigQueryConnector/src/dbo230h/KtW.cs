using System;
using System.Linq;

namespace dbo230h
{
  /// <summary>
  /// flatbuffers object implementations are derived from table/struct and go off the bytes contained
  /// within the flatbuffer (byte[]) note that field accesses only go to the byte[] and have
  /// no additional support from the language for accessing the fields of a class.
  /// </summary>
  internal class KtW
  {
    /// <summary>the offset in the object </summary>
    public int t;
    /// <summary>Byte array containing the data </summary>
    public byte[] j;
    /// <summary>Position of the vtable (current position - offset from that to the table current position)</summary>
    public int D;
    /// <summary>the table vtable length (V) (next 2 bytes after V == T), field list for table T.</summary>
    public int h;

    /// <summary>Provides a default constructor.</summary>
    protected internal KtW()
    {
    }

    /// <summary>Actually initializes the object from the given byte array (byte[])</summary>
    public KtW(int offset, byte[] buffer)
    {
      this.t = offset;
      j = buffer;
      B();
    }

    /// <summary>
    /// Releases references to the byte[] contained in this table.
    /// </summary>
    public void E()
    {
      // Allows our class to be garbage collected!!!!
      j = null;
    }

    /// <summary>
    /// Extracts the String from the ByteBuffer at the given position.
    /// </summary>
    /// <param name="currentOffset"> the start position within the flatbuffer. </param>
    /// <returns> extracted value from the buffer. </returns>
    protected internal string E(int currentOffset)
    {
      currentOffset += KCR.T(j, currentOffset);
      int len = KCR.T(j, currentOffset);
      string s = aa.c(j, currentOffset + 4, len, aa.asp);
      return s;
    }

    /// <summary>
    /// Gets a field, from current position D, which is the position of the vtable.
    /// </summary>
    /// <param name="offset"> the offset within the vtable (V + 2 Bytes per element) to
    /// find the required data
    /// </param>
    /// <returns> the position of the requested element, or 0 if not present. </returns>
    protected internal int W(int offset)
    {
      // A field index past the vtable length is treated as absent (0); this lets older tables with
      // shorter vtables still be read.
      int a = offset >= this.h ? 0 : KCR.l(j, D + offset);

      return a;
    }

    /// <summary>
    /// Gets the position of a vector
    /// </summary>
    /// <param name="position">   points to the position (in the byte buffer / array) of the
    /// start of the data </param>
    /// <returns> the start position of the vector </returns>
    protected internal int P(int position)
    {
      // Follows a stored int32 relative offset, so the target is position + value.
      int p = position + KCR.T(j, position);
      return p;
    }

    /// <summary>
    /// Gets the length of the vector
    /// </summary>
    /// <param name="offset"> position within the buffer </param>
    /// <returns> the length of the vector at the current position </returns>
    protected internal int N(int offset)
    {
      // Dereferences the vector offset; the first int32 at the target is the element count.
      offset += this.t;
      offset += KCR.T(j, offset);
      int n = KCR.T(j, offset);

      return n;
    }

    /// <summary>
    /// Gets the position within the flatbuffer of the vector of the required type (adds 4).
    /// </summary>
    /// <param name="offset">A precalculated position within the buffer </param>
    /// <returns> the start of the data within the vector. </returns>
    protected internal int G(int offset)
    {
      offset += this.t;
      // The +4 skips the int32 count and lands on the first element.
      int vpos = offset + KCR.T(j, offset) + 4;
      return vpos;
    }

    /// <summary>
    /// Gets a table within a structure
    /// </summary>
    /// <param name="offset"> the offset of the table reference </param>
    protected internal KtW l(int offset)
    {
      offset += this.t;
      int a = offset + KCR.T(j, offset);
      KtW group = new KtW(a, j);
      return group;
    }

    /// <summary>Initializes with pre-existing data.</summary>
    public KtW X(int offset, byte[] buffer)
    {
      this.t = offset;
      j = buffer;
      B();
      KtW result = this;
      return result;
    }

    /// <summary>
    /// Calculates the position D, and extracts h.
    /// </summary>
    private void B()
    {
      // The vtable is found by subtracting the signed int32 stored at the table start; its first
      // uint16 is the vtable size in bytes.
      D = this.t - KCR.T(j, this.t);
      this.h = KCR.l(j, D);
    }
  }
}
