/*
 * Streaming layer for packets whose body is processed in blocks. A 131072-byte buffer sits between
 * a subclass's FillBuffer and FlushBuffer and an IArmorReader or IArmorWriter. When reading,
 * ReadBlock hands out at most the bytes left in the current length block and reads the next length
 * header when that count reaches zero. When writing, WriteBlock emits the packet header and fixed
 * body once. In new format it then sends data as 131072-byte partial chunks and leaves the rest
 * for Close to send with a final length; old format writes straight through.
 */
namespace Compression
{
  internal abstract class PacketStreamBase : Packet, IArmorReader, IArmorWriter
  {
    public abstract int GetVersion();
    protected internal abstract void FillBuffer();
    protected internal abstract void FlushBuffer();
    protected internal byte[] buffer = new byte[131072];
    protected internal int ReadOffset;
    protected internal int BufferLength;
    internal static byte[] SharedBuffer;
    /// <summary>
    /// Bytes left in the current length block; any negative value is stored as -1, meaning no
    /// limit.
    /// </summary>
    private  int pendingLength;
    /// <summary>
    /// True when the current block came from a partial-length octet, so another length header
    /// follows it.
    /// </summary>
    private  bool lastBlock;
    private  IArmorReader reader;
    /// <summary>
    /// Cleared after the first WriteBlock has sent the header and the fixed body.
    /// </summary>
    private  bool headerPending;
    private  TextBuffer partialData = new TextBuffer();
    private  IArmorWriter writer;

    public PacketStreamBase()
    {
      pendingLength = 0;
      lastBlock = false;
      reader = null;
      headerPending = true;
      writer = null;
      ReadOffset = 0;
      BufferLength = 0;
      partialData.D();
    }

    public override bool HasPartialLength()
    {
      return true;
    }

    public void SetPendingLength(int length)
    {
      if (length < 0)
      {
        length = -1;
      }
      pendingLength = length;
    }

    public void SetLastBlock(bool value)
    {
      lastBlock = value;
    }

    public void SetReader(IArmorReader value)
    {
      reader = value;
    }

    public void SetWriter(IArmorWriter value)
    {
      writer = value;
    }

    protected internal int GetPendingLength()
    {
      return pendingLength;
    }

    protected internal bool IsLastBlock()
    {
      return lastBlock;
    }

    protected internal bool HasReader()
    {
      return reader != null;
    }

    protected internal bool GetTag()
    {
      return writer != null;
    }

    public int GetPacketVersion()
    {
      return 1;
    }

    public int ReadByte()
    {
      if (ReadOffset >= BufferLength)
      {
        FillBuffer();
        if (BufferLength == 0)
        {
          return -1;
        }
      }
      return buffer[ReadOffset++] & 255;
    }

    public int Read(byte[] data, int count)
    {
      int value = ReadByte();
      if (value == -1)
      {
        return value;
      }
      data[0] = (byte) value;
      int total = 1;
      // ReadByte has already filled data[0]; data is always filled from index 0.
      count--;
      while (count > 0)
      {
        if (ReadOffset >= BufferLength)
        {
          FillBuffer();
          if (BufferLength == 0)
          {
            return total;
          }
        }
        // Copies the smaller of the remaining request and the buffered bytes not yet read.
        int chunk = count < BufferLength - ReadOffset ? count : BufferLength - ReadOffset;
        ERR.y(buffer, ReadOffset, data, total, chunk);
        count -= chunk;
        ReadOffset += chunk;
        total += chunk;
      }
      return total;
    }

    /// <summary>
    /// Only rewinds ReadOffset; BufferLength is kept, so the buffered bytes can be read again.
    /// </summary>
    public void IsCritical()
    {
      ReadOffset = 0;
    }

    public void Write(byte[] data, int count)
    {
      int position = 0;
      while (count > 0)
      {
        if (BufferLength >= 131072)
        {
          Flush();
        }
        int chunk = ERR.PO(count, 131072 - BufferLength);
        ERR.y(data, position, buffer, BufferLength, chunk);
        BufferLength += chunk;
        position += chunk;
        count -= chunk;
      }
    }

    public void WriteByte(int value)
    {
      if (BufferLength >= 131072)
      {
        Flush();
      }
      buffer[BufferLength++] = (byte) (value & 255);
    }

    public void Flush()
    {
      FlushBuffer();
      // Requires a writer; the subclass first pushes its buffered bytes through FlushBuffer.
      writer.Flush();
    }

    public void Close(bool closeWriter)
    {
      // Order matters: Flush empties the buffer, FinishWrite lets the subclass end its encoder,
      // and only then is the remaining partialData sent with a non-partial length.
      Flush();
      FinishWrite();
      if (partialData.a() > 0)
      {
        TextBuffer header = new TextBuffer();
        Packet.WriteNewFormatLength(header, partialData.a(), false);
        writer.Write(header.w(), header.a());
        writer.Write(partialData.w(), partialData.a());
        partialData.D();
      }
      if (closeWriter)
      {
        writer.Close(closeWriter);
      }
    }

    protected internal int ReadBlock(byte[] data, int count)
    {
      if (reader == null)
      {
        throw new PgpException(105, ERR.xQ(105));
      }
      // While the current block is partial and used up, header reads continue until a block with a
      // length is found.
      while (IsLastBlock() && GetPendingLength() == 0)
      {
        ReadPartialHeader();
      }
      if (GetPendingLength() >= 0)
      {
        count = ERR.PO(count, GetPendingLength());
      }
      // Returns -1 when nothing may be read, for example after a final block has been used up.
      if (count <= 0)
      {
        return -1;
      }
      int read = reader.Read(data, count);
      if (read < 0)
      {
        return read;
      }
      if (GetPendingLength() >= 0)
      {
        SetPendingLength(GetPendingLength() - read);
        if (GetPendingLength() == 0)
        {
          // At the end of a block the next header is read at once; ReadPartialHeader does nothing
          // unless the block was partial.
          ReadPartialHeader();
        }
      }
      return read;
    }

    protected internal virtual void FinishWrite()
    {
    }

    protected internal void WriteBlock(byte[] data, int count)
    {
      if (headerPending)
      {
        TextBuffer header = new TextBuffer();
        WriteHeader(header);
        writer.Write(header.w(), header.a());
        partialData.D();
        // In new format the fixed body joins partialData so that it shares the chunked lengths
        // with the data.
        if (IsNewFormat())
        {
          partialData.e(GetBody(), GetLength());
        }
        else
        {
          writer.Write(GetBody(), GetLength());
        }
        headerPending = false;
      }
      if (IsNewFormat())
      {
        partialData.e(data, count);
        // Each pass sends a partial header for 131072 bytes and then that many bytes from the
        // front of partialData.
        while (partialData.a() > 131072)
        {
          TextBuffer chunkHeader = new TextBuffer();
          Packet.WriteNewFormatLength(chunkHeader, 131072, true);
          writer.Write(chunkHeader.w(), chunkHeader.a());
          writer.Write(partialData.w(), 131072);
          partialData.gf(131072);
        }
      }
      else
      {
        writer.Write(data, count);
      }
    }

    private void ReadPartialHeader()
    {
      if (IsNewFormat() && IsLastBlock() && HasReader())
      {
        byte[] header = new byte[5];
        int value = reader.ReadByte();
        if (value < 0)
        {
          throw new PgpException(105, ERR.xQ(105));
        }
        header[0] = (byte) value;
        // The first decode gives the number of extra length octets (0, 1 or 4); the second gives
        // the length value.
        int octets = Packet.DecodeBodyLength(header, IsNewFormat(), true);
        for (int index = 0; index < octets; index++)
        {
          value = reader.ReadByte();
          if (value < 0)
          {
            throw new PgpException(105, ERR.xQ(105));
          }
          header[index + 1] = (byte) value;
        }
        SetPendingLength(Packet.DecodeBodyLength(header, IsNewFormat(), false));
        // Another header follows only if this one was a partial-length octet.
        SetLastBlock(Packet.IsPartialLengthOctet(header[0]));
      }
    }

    private void WriteHeader(TextBuffer output)
    {
      // Bit 7 is always set. New format adds bit 6 and a 6-bit tag, while old format puts a 4-bit
      // tag in bits 2 to 5 and length type 3. For tag 8, new format gives 128 | 64 | 8 = 200 and
      // old format gives 128 | 32 | 3 = 163.
      int header = 128;
      if (IsNewFormat())
      {
        header |= 64;
        header |= base.GetTag() & 63;
      }
      else
      {
        header |= (base.GetTag() & 15) << 2;
        header |= 3;
      }
      output.s((byte) (header & 255));
    }
  }
}
