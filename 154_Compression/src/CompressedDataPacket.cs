/*
 * Builds and reads compressed-data packets, tag 8, whose body is one algorithm octet followed by
 * compressed bytes. Codes 1, 2 and 3 select deflate, zlib and bzip2 streams, and code 0 passes
 * bytes through on the streaming paths. DecompressTo and CompressData work on the whole stored
 * body at once. FillBuffer and FlushBuffer instead create a decompressor over a
 * CompressedDataReader, or a compressor over a CompressedDataWriter, when they are first needed.
 * Those adapters pull from the packet's ReadBlock and push to its WriteBlock, so the base class's
 * length-block handling runs beneath the compression streams.
 */
using System;
using System.IO;

namespace Compression
{
  /// <summary>
  /// Encapsulates an OpenPGP compressed data packet as defined in RFC 4880
  /// </summary>
  internal sealed class CompressedDataPacket : PacketStreamBase
  {
    /// <summary>
    /// Created on the first FillBuffer call and reused for all later reads.
    /// </summary>
    internal ByteStream Decompressor;
    /// <summary>
    /// Created on the first FlushBuffer call; FinishWrite depends on it already existing.
    /// </summary>
    internal ByteStream Compressor;
    private  byte algorithm;
    /// <summary>
    /// Passed to the deflate and zlib streams through T, and to bzip2 as its second constructor
    /// argument; default 4.
    /// </summary>
    private  int compressionLevel;
    private  TextBuffer compressedData = new TextBuffer();

    public CompressedDataPacket()
    {
      SetTag(8);
      algorithm = 1;
      compressionLevel = 4;
      Decompressor = null;
      Compressor = null;
    }

    public byte MarkFilled()
    {
      // Decodes a body appended since the last parse first, so the returned code matches those
      // bytes.
      ParseIfPending();
      return algorithm;
    }

    public void SetAlgorithm(byte value)
    {
      ParseIfPending();
      // A changed code puts the packet in buffering state, so the next GetBody regenerates the
      // body through WriteBody.
      if (algorithm != value)
      {
        algorithm = value;
        BeginBuffering();
      }
    }

    public byte[] GetCompressedData()
    {
      ParseIfPending();
      return compressedData.w();
    }

    public int GetCompressedLength()
    {
      ParseIfPending();
      return compressedData.a();
    }

    public void SetCompressedData(byte[] data, int length)
    {
      ParseIfPending();
      compressedData.v(data, length);
      // Marks the body for regeneration so the new data appears in the serialized packet.
      BeginBuffering();
    }

    public void EnsureAvailable(int level)
    {
      // Only stores the level; it takes effect when the next compressor is built.
      compressionLevel = level;
    }

    public override int GetVersion()
    {
      return 1;
    }

    public void DecompressTo(TextBuffer output)
    {
      // GetCompressedData parses any pending body first, so this works on the last appended or set
      // bytes.
      ByteStream input = new MemoryInputStream(GetCompressedData());
      try
      {
        // Codes other than 1 to 3, including 0, leave the raw memory stream in place, so the bytes
        // are copied unchanged.
        switch (MarkFilled())
        {
          case 1:
            input = new DeflateInputStream(input);
            break;
          case 2:
            input = new ZlibInputStream(input);
            break;
          case 3:
            input = new Bzip2InputStream(input, new Bzip2Options(), 4096, 0, false);
            break;
        }
        byte[] chunk = new byte[65536];
        int read;
        // Reads up to 65536 bytes per pass and stops as soon as Read returns zero or a negative
        // value.
        while ((read = input.Read(chunk, 0, chunk.Length)) > 0)
        {
          output.e(chunk, read);
        }
        input.Finish();
      }
      catch (IOException ex)
      {
        throw new PgpException(ex, 132, "Decompress data failed.");
      }
    }

    public void CompressData(byte[] data, int length)
    {
      // Null data or a non-positive length leaves the stored data as it was.
      if (data == null || length <= 0)
      {
        return;
      }
      BufferStream output = new BufferStream();
      ByteStream compressor = null;
      try
      {
        switch (MarkFilled())
        {
          case 1:
            compressor = new CompressionStream(output);
            ((CompressionStream) compressor).T(compressionLevel);
            break;
          case 2:
            compressor = new ZlibOutputStream(output);
            ((ZlibOutputStream) compressor).T(compressionLevel);
            break;
          case 3:
            compressor = new Bzip2OutputStream(output, compressionLevel, null);
            break;
          // Codes with no compressor store the input as given, without compressing it.
          default:
            SetCompressedData(data, length);
            return;
        }
        compressor.Write(data, 0, length);
        compressor.Finish();
        byte[] result = output.j();
        SetCompressedData(result, result.Length);
      }
      catch (IOException ex)
      {
        throw new PgpException(ex, 133, "Decompress data failed.");
      }
    }

    public override string ToString()
    {
      base.ToString();
      Output.w("\r\n\tCompression Algorithm: ");
      Output.w(ERR.Rm(MarkFilled()));
      Output.w("\r\n\tCompressed Data: ");
      // Body bytes are printed only when neither a reader nor a writer is attached; with a reader,
      // the pending block length is printed instead.
      if (HasReader() || GetTag())
      {
        Output.w("[Dynamic Data]");
        if (HasReader())
        {
          Output.w(", len = ");
          Output.B(GetPendingLength());
        }
      }
      else
      {
        ERR.e(GetCompressedData(), GetCompressedLength(), Output);
      }
      return Output.e();
    }

    protected internal override void FillBuffer()
    {
      try
      {
        if (Decompressor == null)
        {
          // This source pulls the raw compressed bytes from this packet's ReadBlock.
          CompressedDataReader source = new CompressedDataReader(this);
          switch (MarkFilled())
          {
            case 1:
              Decompressor = new DeflateInputStream(source);
              break;
            case 2:
              Decompressor = new ZlibInputStream(source);
              break;
            case 3:
              Decompressor = new Bzip2InputStream(source, new Bzip2Options(), 4096, 0, false);
              break;
            case 0:
              Decompressor = source;
              break;
            default:
              // Unlike DecompressTo, the streaming path rejects codes other than 0 to 3.
              throw new PgpException(132, "Unsupported compression algorithm.");
          }
        }
        // Both counters are reset first, so a read of zero or less leaves an empty buffer, which
        // ReadByte reports as end of data.
        ReadOffset = 0;
        BufferLength = 0;
        int read = Decompressor.Read(buffer, 0, 131072);
        if (read > 0)
        {
          BufferLength = read;
        }
        else if (read < 0)
        {
          // A negative result ends the stream: the decompressor is finished and BufferLength stays
          // 0.
          Decompressor.Finish();
        }
      }
      catch (IOException ex)
      {
        throw new PgpException(ex, 132, "Decompress data failed.");
      }
    }

    protected internal override void FlushBuffer()
    {
      try
      {
        if (Compressor == null)
        {
          CompressedDataWriter sink = new CompressedDataWriter(this);
          switch (MarkFilled())
          {
            case 1:
              Compressor = new CompressionStream(sink);
              ((CompressionStream) Compressor).T(compressionLevel);
              break;
            case 2:
              Compressor = new ZlibOutputStream(sink);
              ((ZlibOutputStream) Compressor).T(compressionLevel);
              break;
            case 3:
              Compressor = new Bzip2OutputStream(sink, compressionLevel, null);
              break;
            case 0:
              Compressor = sink;
              break;
            default:
              throw new PgpException(133, "Unsupported compression algorithm.");
          }
        }
        // Pushes the whole staging buffer through the compressor, then marks it empty for the next
        // Write calls.
        Compressor.Write(buffer, 0, BufferLength);
        BufferLength = 0;
      }
      catch (IOException ex)
      {
        throw new PgpException(ex, 133, "Decompress data failed.");
      }
    }

    protected internal override void FinishWrite()
    {
      try
      {
        // PacketStreamBase.Close calls Flush, and so FlushBuffer, before this, which creates
        // Compressor when it does not yet exist.
        Compressor.Finish();
      }
      catch (IOException ex)
      {
        throw new PgpException(ex, 133, "Decompress data failed.");
      }
    }

    protected internal override void WriteBody(TextBuffer output)
    {
      // The algorithm octet is always written; the compressed bytes follow only when no writer is
      // attached, because with a writer they are streamed later by WriteBlock.
      Packet.WriteOctets(output, algorithm, 1);
      if (!GetTag())
      {
        if (compressedData.a() <= 0)
        {
          // A non-streaming packet cannot be serialized without compressed bytes; error 131.
          throw new PgpException(131, ERR.xQ(131));
        }
        output.e(compressedData.w(), compressedData.a());
      }
    }

    protected internal override void OnBodyParsed()
    {
      // Reads the algorithm from the first body octet, since ParseIfPending resets Offset to 0
      // before calling this method.
      algorithm = (byte) ReadLengthOctets(1);
      compressedData.D();
      // A count of -1 makes CopyBytes use body.a() - Offset, taking everything after the algorithm
      // octet.
      CopyBytes(compressedData, -1);
    }
  }

  /// <summary>
  /// Byte sink placed under a compression stream; it collects output in a 131072-byte buffer and
  /// hands it to the owning packet's WriteBlock.
  /// </summary>
  internal sealed class CompressedDataWriter : ByteStream
  {
    protected internal int Length;
    private  CompressedDataPacket owner = null;
    protected internal byte[] Buffer = new byte[131072];

    internal CompressedDataWriter(CompressedDataPacket packet)
    {
      owner = packet;
    }

    public override void WriteByte(int value)
    {
      // A full buffer is handed on before the next byte is stored, so Length never goes past
      // 131072.
      if (Length >= 131072)
      {
        FlushToOwner();
      }
      Buffer[Length++] = (byte) (value & 255);
    }

    public override void WriteBytes(byte[] data)
    {
      Write(data, 0, data.Length);
    }

    public override void Write(byte[] data, int offset, int count)
    {
      if (data == null)
      {
        throw new NullReferenceException();
      }
      // Rejects any range outside data, including an offset + count that overflows to a negative
      // value.
      if (offset < 0 || offset > data.Length || count < 0 || offset + count > data.Length || offset + count < 0)
      {
        throw new Exception();
      }
      for (int index = 0; index < count; index++)
      {
        WriteByte(data[offset + index]);
      }
    }

    public override void WriteString(string text)
    {
      WriteBytes(ArrayUtilities.iX(text));
    }

    public override void WriteLong(long value)
    {
      // Only the low byte of the value is written.
      WriteByte((int) value);
    }

    public override void WriteChar(char value)
    {
      WriteByte(value);
    }

    public override void Flush()
    {
      FlushToOwner();
    }

    public override void Finish()
    {
      FlushToOwner();
    }

    /// <summary>
    /// Flush and Finish both forward the current buffer, even when Length is 0.
    /// </summary>
    protected internal void FlushToOwner()
    {
      if (owner == null)
      {
        throw new PgpException(106, ERR.xQ(106));
      }
      owner.WriteBlock(Buffer, Length);
      Length = 0;
    }
  }

  /// <summary>
  /// Byte source placed under a decompression stream; it refills a 131072-byte buffer from the
  /// owning packet's ReadBlock.
  /// </summary>
  internal sealed class CompressedDataReader : ByteStream
  {
    protected internal int ReadPos;
    protected internal int BufferedCount;
    private  CompressedDataPacket owner = null;
    protected internal byte[] Buffer = new byte[131072];

    internal CompressedDataReader(CompressedDataPacket packet)
    {
      owner = packet;
    }

    public override int ReadByte()
    {
      if (ReadPos >= BufferedCount)
      {
        Fill();
        // When ReadBlock returns zero or -1, Fill leaves BufferedCount at 0, which ends the data.
        if (BufferedCount == 0)
        {
          return -1;
        }
      }
      return Buffer[ReadPos++] & 255;
    }

    public override int Read(byte[] data)
    {
      return Read(data, 0, data.Length);
    }

    public override int Read(byte[] data, int offset, int count)
    {
      if (data == null)
      {
        throw new NullReferenceException();
      }
      if (offset < 0 || count < 0 || count > data.Length - offset)
      {
        throw new Exception();
      }
      if (count == 0)
      {
        return 0;
      }
      // The first byte is read on its own, so end of data at the start returns -1 rather than 0.
      int value = ReadByte();
      if (value == -1)
      {
        return -1;
      }
      data[offset] = (byte) value;
      int total = 1;
      try
      {
        for (; total < count; total++)
        {
          value = ReadByte();
          if (value == -1)
          {
            break;
          }
          data[offset + total] = (byte) value;
        }
      }
      catch (IOException)
      {
      }
      return total;
    }

    protected internal void Fill()
    {
      if (owner == null)
      {
        throw new PgpException(105, ERR.xQ(105));
      }
      ReadPos = 0;
      BufferedCount = 0;
      int read = owner.ReadBlock(Buffer, 131072);
      if (read > 0)
      {
        BufferedCount = read;
      }
    }
  }
}
