using System;
using System.Collections.Generic;
using System.Linq;

namespace dbo230h
{
  /// <summary>
  /// ReadOnlyBuffer wraps a byte[] array in a read-only capacity and reads
  /// the Arrow message metadata and record batches contained in it.
  /// </summary>
  internal class KtK
  {
    /// <summary>the end limit (relative to offset) of the readable data. </summary>
    private int limit;

    /// <summary>The current position within the read-only buffer.  The position is
    /// incremented by get operations as they are executed.
    /// </summary>
    private int position;

    /// <summary>the array offset. </summary>
    private int offset;

    /// <summary>the backing storage for the read-only buffer.  </summary>
    private byte[] buffer;

    /// <summary>Dictionary of dictionary_id, Dictionary index mapping</summary>
    private hlD<long, KRO> dictionaries;

    /// <summary>
    /// Constructs a ReadOnlyByteBuffer backed by the specified byte array.
    /// </summary>
    /// <param name="buffer"> The byte[] to reference as the backing buffer. </param>
    public KtK(byte[] buffer) : this(buffer, 0, buffer == null ? 0 : buffer.Length)
    {
    }

    /// <summary>
    /// Constructs a ReadOnlyByteBuffer backed by the specified byte array.
    /// </summary>
    /// <param name="buffer"> The byte[] to reference as the backing buffer. </param>
    /// <param name="baseOffset"> the offset of the readable data within the buffer. </param>
    /// <param name="length"> the length of the buffer.  This may not exceed the length
    /// of the underlying storage referenced by buffer. This does not alter the position. </param>
    public KtK(byte[] buffer, int baseOffset, int length)
    {
      // Position and limit are relative to offset; absolute reads always use offset + position.
      this.position = 0;
      this.limit = length;
      this.buffer = buffer;
      offset = baseOffset;
    }

    /// <summary>
    /// Read in the Arrow Footer for this file.
    /// </summary>
    /// <returns> The Footer containing the file Schema information, defined by Flatbuffer
    /// Format, </returns>
    public KtY T()
    {
      // A null buffer gives null instead of an exception.
      if (this.buffer == null)
      {
        return null;
      }
      if (!this.E())
      {
        return null;
      }

      // The first int32 is read as the message length; a value of -1 is the stream continuation
      // marker, and the real length follows in the next four bytes.
      int footerLength = KCR.T(this.buffer, offset + this.position);
      this.position += 4;
      if (footerLength == -1)
      {
        // arrow stream - no footer length present, continue to see if we have schema message present...
        footerLength = KCR.T(this.buffer, offset + this.position);
        this.position += 4;
      }

      if (!this.E())
      {
        return null;
      }

      // This int32 is a relative offset to the root table of the message, counted from the current
      // position.
      int schemaLength = KCR.T(this.buffer, offset + this.position);
      Ktv footer = new Ktv(schemaLength + offset + this.position, this.buffer);
      int footerVersion = footer.A();

      // Only metadata versions 1 to 4 are accepted; 0 also covers a message with no version field.
      if (footerVersion == 0 || footerVersion > 4)
      {
        // unsupported metadata version
        throw new PP("ArrowReader", "Received metadata with an incompatible version number. Version: [" + footerVersion + "]");
      }

      // bodyOffset stays at -1 when the message carries no body.
      int bodyOffset = -1;
      int bodyLength = (int)footer.E();
      if (bodyLength > 0)
      {
        bodyOffset = offset + this.position;
        this.position += bodyLength;
      }
      // Skipping past the body and then the metadata leaves position at the start of the next
      // message.
      this.position += footerLength;

      // The start passed on is bodyOffset + footerLength, so with no body it works out as
      // footerLength - 1.
      KtY ret = new KtY(footer, bodyOffset + footerLength, bodyLength);
      return ret;
    }

    /// <summary>
    /// Reads in a Record Batch header from the given message and registers the dictionaries it refers to.
    /// </summary>
    /// <param name="footer"> The message containing the batch </param>
    /// <returns> The newly constructed batch </returns>
    public KtP A(Ktv footer)
    {
      KtW footerNode = footer.l();

      KtP recordBatch = new KtP(footerNode.t, footerNode.j, footer.A());

      // Registers one dictionary type per dictionary-encoded field, keyed by its id; a later field
      // with the same id overwrites the earlier entry.
      int nodesLength = recordBatch.B();

      for (int i = 0; i < nodesLength; i++)
      {
        Ktu nodes = recordBatch.E(i);
        KtG encoding = nodes.s();
        if (encoding != null)
        {
          if (dictionaries == null)
          {
            dictionaries = new hlD<long, KRO>();
          }
          long dictionaryId = encoding.E();
          KtD type = KtD.Y(nodes);
          dictionaries.k(dictionaryId, type.Lj());
        }
      }
      return recordBatch;
    }

    /// <summary>
    /// Builds the field information needed to set up the readable buffers of the arrays
    /// within a RecordBatch.
    /// </summary>
    /// <param name="footerNode">      The message containing the record batch </param>
    /// <param name="footerVersion">   The start position of the buffers </param>
    /// <param name="length">          The length of the node </param>
    /// <param name="recordBatch">     The recordBatch to load Info from </param>
    /// <returns> The FieldInfo for this batch </returns>
    public Ktf P(Ktv footerNode, int footerVersion, int length, KtP recordBatch)
    {

      KtW recordBatchNode = footerNode.l();

      // The length passed here is the batch length that KtP.E returns.
      Ktf fieldInfo = new Ktf(recordBatchNode.t, recordBatchNode.j, recordBatch.E());

      fieldInfo.O(footerVersion, length);
      fieldInfo.m(recordBatch);
      return fieldInfo;
    }

    /// <summary>
    /// Indicates if there are more element between the current position and
    /// the end limit in this buffer.
    /// </summary>
    /// <returns> true if any get operation on this buffer will be succesful. </returns>
    public virtual bool E()
    {
      bool next = true;
      if (position >= limit)
      {
        // Not enough elements between the position and end limit to
        // read a byte.
        next = false;
      }
      // Also fails when offset + limit runs past the backing array, so a bad length can never be
      // used to read out of range.
      if (((offset + limit) > buffer.Length))
      {
        next = false;
      }
      return next;
    }
  }

}
