using System;

namespace DataProvider
{
  // \brief An IMultipleResults implementation.
  //
  // Allows a DbDataReader to access multiple 
  // result sets.
  //
  internal class MultiResultReader : ResultSet, ResultCursor
  {
    private MultiStatementCommand statement;
    private ResultSet current;

    // \brief Create a new multiple results object.
    //
    // The statement passed in may continue to execute.
    //
    // \param stmt The statement associated with this result set.
    // \param rs The first result set to retrieve results from.
    //
    public MultiResultReader(MultiStatementCommand stmt, ResultSet rs)
    {
      statement = stmt;
      current = rs;
    }

    // \brief Advance to the next results in this object.
    //
    // In general, there will be only one result set. However,
    // some drivers may return more than one result set if the
    // procedure being executed sent multiple result sets.
    //
    // \return Whether there are additional results to process.
    //
    public bool AdvanceResult()
    {
      try
      {
        // Close the result set being left before starting the next one, so only one cursor is open
        // at a time.
        if (current != null)
        {
          current.ResetCursor();
        }

        // Release the statement's current execution before asking whether more statements remain,
        // so the next Execute starts from a released state.
        if (statement.U() != null)
        {
          statement.U().Release();
        }

        // Stop unless d() is false and K() is true; both must hold for another statement to run.
        if (!(!statement.d() && statement.K()))
        {
          return false;
        }

        DataStatement stmt = statement.U();
        if (stmt == null)
        {
          // Reaching here means more work was reported but no statement is attached, which is a
          // caller error rather than the end of results.
          throw new DetailedException("EvdeFenStatement",
            ErrorFactory5.q("No statement to execute.")
            );
        }

        ResultSet rs = stmt.Execute(statement.g());
        // A null result from Execute ends the sequence; current still refers to the result set
        // that was just closed.
        if (rs == null)
        {
          return false;
        }

        current = rs;
        return true;

      }
      catch (System.Exception e)
      {
        // Every failure, including the DetailedException above, is rewrapped with the
        // "MultipleResultSet" source, and the inner exception is not kept.
        throw new DetailedException("MultipleResultSet", ExceptionFormatter.T(e));
      }

    }

    // \brief Is the current result set open instead of closed?
    //
    // \return Whether the current result set is an open handle.
    //
    public bool HasPendingRows()
    {
      // An open handle is recognised only by type, so a ConnectionHandle that has already been
      // drained still reports pending rows.
      if ((current != null) && (current is ConnectionHandle))
      {
        return true;
      }

      return false;
    }

    // \brief Fetch the next row in the current result set.
    //
    public bool ReadNext()
    {
      try
      {
        // With no current result set the reader behaves as exhausted and returns false instead of
        // throwing.
        if (current != null)
        {
          return current.ReadNext();
        }

      }
      catch (System.Exception e)
      {
        throw new DetailedException("MultipleResultSet", ExceptionFormatter.T(e), e);
      }

      return false;
    }

    // \brief Fetch the next block in the current result.
    //
    public bool ReadRow()
    {
      try
      {
        if (current != null)
        {
          return current.ReadRow();
        }

      }
      catch (System.Exception e)
      {
        throw new DetailedException("MultipleResultSet", ExceptionFormatter.T(e), e);
      }

      return false;
    }

    // \brief Fetch a specific block.
    //
    // \param num The 1-indexed block number.
    // \return True if successful, false on error.
    //
    public bool SeekToRow(int num)
    {
      try
      {
        if (current != null)
        {
          return current.SeekToRow(num);
        }

      }
      catch (System.Exception e)
      {
        throw new DetailedException("MultipleResultSet", ExceptionFormatter.T(e), e);
      }

      return false;
    }

    // \brief Close the result stream.
    //
    public void ResetCursor()
    {
      try
      {
        // Close the current result before the statement, so the result set never outlives its
        // statement.
        if (current != null)
        {
          current.ResetCursor();
        }

        if (statement != null)
        {
          statement.yh();
        }

      }
      catch (System.Exception e)
      {
        throw new DetailedException("MultipleResultSet", ExceptionFormatter.T(e), e);
      }

    }

    // \brief Returns column descriptors for the current result
    // set.
    //
    // \return An array of ColumnDescriptors of length NumCols().
    //
    public ConnectionSettings5[] GetColumns()
    {
      try
      {
        if (current != null)
        {
          return current.GetColumns();
        }

      }
      catch (System.Exception e)
      {
        throw new DetailedException("MultipleResultSet", ExceptionFormatter.T(e), e);
      }

      return null;
    }

    // \brief Return the column value as an object.
    //
    // \ingroup ResultsetColumnMethods
    // \param col The column number (0-indexed).
    // \return An object containing the value for this column in 
    //         the current row.
    //
    public object GetValue(int col)
    {
      try
      {
        // Unlike the cursor methods, this has no null check; calling it with no current result set
        // raises a wrapped exception.
        return current.GetValue(col);
      }
      catch (System.Exception e)
      {
        throw new DetailedException("MultipleResultSet", ExceptionFormatter.T(e), e);
      }

    }

    // \brief Return the BLOB or CLOB column as an object.
    //
    // \param col The column number (0-indexed).
    // \param count Number of columns
    // \return An object containing the value for this column in the
    //         current row.
    //
    public object GetValueAt(int col, int count)
    {
      try
      {
        return current.GetValueAt(col, count);
      }
      catch (System.Exception e)
      {
        throw new DetailedException("MultipleResultSet", ExceptionFormatter.T(e), e);
      }

    }

    // \brief Return the number of result columns for this
    // statement.
    //
    // \return The number of columns in the result, or 0 if the
    //         query did not return any value.
    //
    public int GetFieldCount()
    {
      if (current != null)
      {
        return current.GetFieldCount();
      }

      return 0;
    }

    // \brief Return the number of rows affected by the execution
    // to this statement.
    //
    // If no current result set is available, this function will return -1.
    //
    // \return The number of rows affected, or -1 if unknown.
    //
    public int GetRecordsAffected()
    {
      if (current != null)
      {
        return current.GetRecordsAffected();
      }

      return -1;
    }

    // \brief Passes the handler on to the current result set.
    //
    public void BindParameters(IConnectionHandler e)
    {
      // Throws NullReferenceException when no current result set exists; the call is not wrapped.
      current.BindParameters(e);
    }

    // \brief Returns the current result set.
    //
    public ResultSet GetCurrent()
    {
      ResultSet rs = current;
      return rs;
    }
  }

  /// <summary>
  /// Streaming 128-bit hash in the style of XXHash over UTF-8 text. Input is consumed in 16-byte
  /// blocks, and the state is finalised only once by ToHashString.
  /// </summary>
  internal class StreamingHash128 : IBufferWriter
  {
    // \brief Hash high 64 bits.
    //
    // The following 64 bits is used to calculated when wirting the next Hash value.
    //
    private ulong F;
    // \brief Hash low 64 bits.
    //
    // The following 64 bits is used to calculated when wirting the next Hash value.
    //
    private ulong g;
    // \brief The total bytes written.
    //
    // The length that we total has written the value into the hash.
    //
    private int I;
    // \brief UTF8 encoded writer.
    //
    // Serializes the string object to UTF-8.
    //
    private ChunkEncoder V;
    // \brief Spare byte array buffer.
    //
    private byte[] bwr = new byte[8];

    // \brief Initialize a streaming hash.
    //
    // Create a new hash instance with default seed.
    //
    public StreamingHash128()
    {
      V = new ChunkEncoder("utf-8", this);
      // Both lanes start from the same seed masked to 32 bits, so F and g are equal until the
      // first block is mixed in.
      F = seed & 4294967295uL;
      g = seed & 4294967295uL;
    }

    // \brief Store this string into buffer.
    //
    // Convert string to utf-8 bytes, and store it into buffer.
    //
    // \param value The value that we want to store.
    //
    public void WriteString(string value)
    {
      V.Write(value);
    }

    // \brief Update this Hash instance with the given value piece.
    //
    // Please calculate whole file and stream into this Hash instance.
    //
    // \param value The value that we used to update our Hash instance.
    // \param offset The value's start offset.
    // \param size The value to update's byte length.
    //
    public void ProcessBytes(byte[] value, int offset, int size)
    {
      ulong PRIME64_1 = 9782798678568883157uL;
      ulong PRIME64_2 = 5545529020109919103uL;
      ulong k1 = 0uL;
      ulong k2 = 0uL;
      // Round size down to a multiple of 16. For example, size 37 gives end = offset + 32 and a
      // tail of 5 bytes.
      int end = offset + (int)(size & 0xFFFFFFF0L);
      int pos = offset;
      while (pos < end)
      {
        // BitConverter reads in machine byte order, so the hash is little-endian only on
        // little-endian hosts.
        k1 = ReadUInt64(value, pos);
        k2 = ReadUInt64(value, pos + 8);
        k1 *= PRIME64_1;
        k1 = (k1 << 31) | (k1 >> 33);
        k1 *= PRIME64_2;
        F ^= k1;
        F = (F << 27) | (F >> 37);
        F += g;
        F = ((F * 5uL) + 1390208809uL);
        k2 *= PRIME64_2;
        k2 = (k2 << 33) | (k2 >> 31);
        k2 *= PRIME64_1;
        g ^= k2;
        g = (g << 31) | (g >> 33);
        g += F;
        g = ((g * 5uL) + 944331445uL);
        pos += 16;
      }
      // Tail bytes after the last full block are folded in here. Each call mixes its own tail, so
      // splitting the same data across different calls gives a different hash.
      k2 = (k1 = 0uL);
      int remaining = size & 15;
      // The checks fall through on purpose: a tail of n bytes sets every byte position below n.
      if (remaining >= 15)
      {
        k2 |= (value[end + 14] & 0xFFuL) << 48;
      }
      if (remaining >= 14)
      {
        k2 |= (value[end + 13] & 0xFFuL) << 40;
      }
      if (remaining >= 13)
      {
        k2 |= (value[end + 12] & 0xFFuL) << 32;
      }
      if (remaining >= 12)
      {
        k2 |= (value[end + 11] & 0xFFuL) << 24;
      }
      if (remaining >= 11)
      {
        k2 |= (value[end + 10] & 0xFFuL) << 16;
      }
      if (remaining >= 10)
      {
        k2 |= (value[end + 9] & 0xFFuL) << 8;
      }
      // Only mix the high half when the tail reaches past 8 bytes; for tails of 8 or fewer, k2
      // stays zero and g is not changed.
      if (remaining >= 9)
      {
        k2 |= value[end + 8] & 0xFFuL;
        k2 *= PRIME64_2;
        k2 = (k2 << 33) | (k2 >> 31);
        k2 *= PRIME64_1;
        g ^= k2;
      }
      if (remaining >= 8)
      {
        k1 |= (ulong)value[end + 7] << 56;
      }
      if (remaining >= 7)
      {
        k1 |= (value[end + 6] & 0xFFuL) << 48;
      }
      if (remaining >= 6)
      {
        k1 |= (value[end + 5] & 0xFFuL) << 40;
      }
      if (remaining >= 5)
      {
        k1 |= (value[end + 4] & 0xFFuL) << 32;
      }
      if (remaining >= 4)
      {
        k1 |= (value[end + 3] & 0xFFuL) << 24;
      }
      if (remaining >= 3)
      {
        k1 |= (value[end + 2] & 0xFFuL) << 16;
      }
      if (remaining >= 2)
      {
        k1 |= (value[end + 1] & 0xFFuL) << 8;
      }
      if (remaining >= 1)
      {
        k1 |= value[end] & 0xFFuL;
        k1 *= PRIME64_1;
        k1 = (k1 << 31) | (k1 >> 33);
        k1 *= PRIME64_2;
        F ^= k1;
      }
      // The total length is added to the state only at finalisation. The int counter overflows
      // after about 2 GiB of input.
      I += size;
    }

    // \brief Getting the hash value.
    //
    // Calculated all written value and return the hash.
    //
    // \return The final hash value.
    //
    public string ToHashString()
    {
      // Flush any characters still buffered in the encoder so they reach ProcessBytes before the
      // state is finalised.
      V.Reset();
      // After this the state has been changed; calling ToHashString again or writing more data
      // gives a different result.
      F ^= (ulong)I;
      g ^= (ulong)I;
      F += g;
      g += F;
      F = GET64(F);
      g = GET64(g);
      F += g;
      g += F;
      // The two lanes are joined as decimal text with no separator, so the string length varies
      // (for example "12" + "345" gives "12345").
      return "" + F + g;
    }

    // \brief Final mixing step.
    //
    // Hash algorithm (based on XXHash).
    //
    // \param value The finall hash value.
    //
    // \return Return operated data.
    //
    private static ulong GET64(ulong value)
    {
      // Avalanche step: xor-shift and multiply so that every input bit affects every output bit.
      value ^= value >> 33;
      value *= 18397679294719823053uL;
      value ^= value >> 33;
      value *= 14181476777654086739uL;
      value ^= value >> 33;
      return value;
    }

    // \brief Read a 64-bit word.
    //
    // Fetch Uint64 little endien.
    //
    // \param value The source value.
    // \param offset The byte offset.
    //
    // \return Return word octet.
    //
    public static ulong ReadUInt64(byte[] value, int offset)
    {
      return BitConverter.ToUInt64(value, offset);
    }

    // \brief Update this Hash instance with the given value piece.
    //
    // Please calculate whole file and stream into this Hash instance.
    //
    // \param value The value that we used to update our Hash instance.
    // \param offset The value's start offset.
    // \param size The value to update's byte length.
    //
    public void WriteBytes(byte[] value, int offset, int size)
    {
      ProcessBytes(value, offset, size);
    }

    // \brief Initial seed arguemnt.
    //
    private static ulong seed = 3782874213uL;
  }
}
