namespace DataProvider
{
  internal sealed class FramedSnappyStream : StreamWrapper
  {
    private bool ownsStream;

    private StreamWrapper source;

    private ByteBuffer buffer;

    public override int ReadNextByte()
    {
      throw new ArchiveException("not implemented read()");
    }

    public override int ReadInto(byte[] target, int offset, int count)
    {
      while ((this.buffer.Length() < count && this.source.RemainingLength() > 0))
      {
        this.ReadChunk();
      }
      byte[] byteArray = this.buffer.RawBuffer();
      int num;
      if (count >= this.buffer.Length())
      {
        num = this.buffer.Length();
        IoUtil.CopyRange(byteArray, 0, target, offset, num);
        this.buffer.ResetCapacity();
      }
      else
      {
        IoUtil.CopyRange(byteArray, 0, target, offset, count);
        this.buffer.RemoveRange(0, count);
        num = count;
      }
      return num;
    }

    public override void CloseStream()
    {
      bool flag = !this.ownsStream;
      if ((!flag))
      {
        try
        {
          this.source.CloseStream();
        }
        catch (System.IO.IOException ex)
        {
          throw new ArchiveException(ex);
        }
      }
    }

    private void ReadChunk()
    {
      int num = this.source.ReadNextByte();
      byte[] array = new byte[3];
      this.ReadFully(array);
      int num2 = (int) array[0] & 255;
      num2 |= (((int) array[1] & 255) << 8);
      num2 |= (((int) array[2] & 255) << 16);
      bool flag = num == 255;
      if ((flag))
      {
        this.source.SeekRelative(num2);
      }
      else if (num == 0)
      {
        byte[] crcBytes = new byte[4];
        this.ReadFully(crcBytes);
        long expected = (long) crcBytes[0] & 255L;
        expected |= ((long) crcBytes[1] & 255L) << 8;
        expected |= ((long) crcBytes[2] & 255L) << 16;
        expected |= ((long) crcBytes[3] & 255L) << 24;
        if (num2 < crcBytes.Length)
        {
          throw new ArchiveException("Snappy format error, chunk too short");
        }
        byte[] compressed = new byte[num2 - crcBytes.Length];
        this.ReadFully(compressed);
        BufferStream bufferStream = new BufferStream(compressed);
        SnappyDecoder decoder = new SnappyDecoder(bufferStream);
        decoder.ReadHeader();
        long length = decoder.GetUncompressedLength();
        if (length < 0L || length > FramedSnappyStream.MaxUncompressedChunk)
        {
          throw new ArchiveException("Snappy format error, invalid uncompressed length");
        }
        byte[] array3 = new byte[(int) (length & 4294967295L)];
        int num3 = decoder.ReadBuffer(array3);
        Crc323 crc = new Crc323();
        crc.p(array3, 0, num3);
        long value = crc.bhP();
        long actual = this.MaskCrc(value);
        bool flag2 = actual == expected;
        if (!flag2)
        {
          throw new ArchiveException("CRC failed.");
        }
        this.buffer.AppendRange(array3, 0, num3);
      }
      else if (num == 1)
      {
        byte[] crcBytes = new byte[4];
        this.ReadFully(crcBytes);
        long expected = (long) crcBytes[0] & 255L;
        expected |= ((long) crcBytes[1] & 255L) << 8;
        expected |= ((long) crcBytes[2] & 255L) << 16;
        expected |= ((long) crcBytes[3] & 255L) << 24;
        if (num2 < crcBytes.Length)
        {
          throw new ArchiveException("Snappy format error, chunk too short");
        }
        byte[] array4 = new byte[num2 - crcBytes.Length];
        this.ReadFully(array4);
        Crc323 crc = new Crc323();
        crc.p(array4, 0, array4.Length);
        long value = crc.bhP();
        long actual = this.MaskCrc(value);
        bool flag3 = actual == expected;
        if (!flag3)
        {
          throw new ArchiveException("CRC failed.");
        }
        this.buffer.Append(array4);
      }
      else
      {
        flag = (num < 128 || num > 254);
        if ((!flag))
        {
          this.source.SeekRelative(num2);
        }
        else
        {
          flag = (num < 2 || num > 127);
          if ((!flag))
          {
            throw new ArchiveException("Snappy format error, unskippable block");
          }
        }
      }
    }

    public long MaskCrc(long crc)
    {
      long num = crc & 4294967295L;
      long num2 = 2726488792L;
      long num3 = (((num >> 15) | ((num << 17) & 4294967295L)) + num2) & 4294967295L;
      return num3;
    }

    private void ReadFully(byte[] target)
    {
      int num = 0;
      int num2 = target.Length;
      while (num2 > 0)
      {
        int num3 = this.source.ReadInto(target, num, num2);
        bool flag = num3 > 0;
        if (!flag)
        {
          throw new ArchiveException("stream end");
        }
        num += num3;
        num2 -= num3;
      }
    }

    public static byte[] StreamIdentifier = new byte[]{255, 6, 0, 0, 115, 78, 97, 80, 112, 89};

    private const long MaxUncompressedChunk = 65536L;
  }
}
