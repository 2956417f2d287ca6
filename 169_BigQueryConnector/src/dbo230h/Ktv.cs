using System;
using System.Linq;

namespace dbo230h
{
  internal class Ktv : KtW
  {
    /// <param name="offset"> the position within the buffer </param>
    /// <param name="buffer"> a byte array containing the data. </param>
    public Ktv(int offset, byte[] buffer) : base(offset, buffer)
    {
    }

    /// <summary>
    /// Gets the metadata version of the message.
    /// </summary>
    /// <returns> The metadata version of the schema. </returns>
    public short A()
    {
      int offset = this.W(4);
      // An absent version field gives 0, which T rejects.
      short version = offset != 0 ? (short)KCR.l(j, offset + t) : (short)0; // Metadata Version
      return version;
    }

    /// <summary>
    /// Gets the body length for the record Batch.
    /// </summary>
    /// <returns> the number of bytes within this batch </returns>
    public long E()
    {
      int r = this.W(10);
      // An absent body length field gives 0, which T treats as no body.
      long rp = r != 0 ? KCR.c(j, r + this.t) : 0L;
      return rp;
    }

    /// <summary>
    /// Gets The table from the Message Header, provided there is a header.
    /// </summary>
    /// <returns> a View of the buffer that starts at the "table" of the header. </returns>
    public KtW l()
    {
      int offset = this.W(8);
      KtW rp = offset != 0 ? this.l(offset) : null;
      return rp;
    }
  }

}
