using System;

namespace dbo230h
{
  /// <summary>
  /// Action object for the message structure RecordBatch.
  ///
  /// This is a meta-data object containing/describing the structure of the
  /// Arrow Batch format. As such it comes at the head of the arrow structured
  /// binary data as this "Header" information is required to describe how to
  /// decode the subsequent content.
  /// </summary>
  internal class KtP : KtW
  {
    /// <summary>Bytes within the record Batch</summary>
    private int batchLength;
    /// <param name="bufferOffset"> the starting point within the buffer </param>
    /// <param name="buffer">       the buffer containing the Metadata </param>
    /// <param name="length">       the claimed length of the buffer </param>
    public KtP(int bufferOffset, byte[] buffer, int length) : base(bufferOffset, buffer)
    {
      batchLength = length;
    }

    /// <summary>
    /// Gets the Batch Length (Expected to be the in-memory Buffer length).
    /// </summary>
    /// <returns> the number of bytes within this batch. </returns>
    public int E()
    {
      int rp = batchLength;
      return rp;
    }

    /// <summary>
    /// Gets the number of fields.
    /// </summary>
    /// <returns> the number of field records expected in the Batch. </returns>
    public int B()
    {
      int rp;
      // Vtable slot 6 is the second field; when it is absent the count is 0.
      int offset = this.W(6);
      rp = offset != 0 ? N(offset) : 0;
      return rp;
    }

    /// <summary>
    /// Gets a pointer to the given FieldNode record.
    /// </summary>
    /// <param name="index"> the item number </param>
    /// <returns> the FieldNode data </returns>
    public Ktu E(int index)
    {
      int offset = this.W(6);
      Ktu rp;
      if (offset == 0)
      {
        rp = null;
      }
      else
      {
        // Each vector element is a 4-byte relative offset to a table; batchLength is passed as the
        // node's fieldIndex.
        rp = new Ktu(batchLength, this.P(G(offset) + (index * 4)), j);
      }
      return rp;
    }
  }

}
