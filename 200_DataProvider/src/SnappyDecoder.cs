namespace DataProvider
{
using System;

  internal sealed class SnappyDecoder : StreamWrapper
  {
    private int savedPosition;

    private int end;

    private bool endOfInput;

    private byte[] input = null;

    private byte[] scratch = new byte[5];

    private int position = 0;

    private SnappyWindow window = new SnappyWindow();

    private StreamWrapper source = null;

    private bool ownsStream = false;

    private long uncompressedLength = 0L;

    public SnappyDecoder(StreamWrapper source)
    {
      this.source = source;
      this.savedPosition = 0;
      this.end = 0;
      this.endOfInput = false;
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

    public override int ReadNextByte()
    {
      throw new ArchiveException("not implemented read()");
    }

    public override int ReadInto(byte[] target, int offset, int count)
    {
      while ((this.window.GetAvailable() < count))
      {
        bool flag = this.endOfInput;
        if ((flag)) break;
        flag = this.DecodeNext();
        if ((!flag)) break;
      }
      int result = this.window.ReadInto(target, offset, count);
      return result;
    }

    private bool DecodeNext()
    {
      bool flag = this.end - this.position >= 5;
      if ((!flag))
      {
        this.savedPosition = this.position;
        flag = this.FillTag();
        if ((!flag))
        {
          return false;
        }
        this.position = this.savedPosition;
      }
      int tag = (int) this.input[this.position++] & 255;
      if ((tag & 3) == 0)
      {
        int length = (tag >> 2) + 1;
        flag = this.window.TryCopyBlock(this.input, this.position, this.end - this.position, length);
        if ((flag))
        {
          this.position += length;
          return true;
        }
        if (length >= 61)
        {
          int extra = length - 60;
          length = (int) ((SnappyDecoder.ReadUInt32(this.input, this.position) & SnappyDecoder.Masks[extra]) + 1L);
          this.position += extra;
        }
        int available = this.end - this.position;
        while (available < length)
        {
          flag = this.window.TryWrite(this.input, this.position, available);
          if ((!flag))
          {
            return false;
          }
          length -= available;
          this.input = new byte[1048576];
          available = this.source.RemainingLength();
          available = Math.Min(available, this.input.Length);
          if (available == 0)
          {
            return false;
          }
          available = this.source.ReadInto(this.input, 0, this.input.Length);
          if (available <= 0)
          {
            return false;
          }
          this.position = 0;
          this.end = this.position + available;
        }
        flag = this.window.TryWrite(this.input, this.position, length);
        if ((!flag))
        {
          return false;
        }
        this.position += length;
        flag = this.end - this.position >= 5;
        if ((!flag))
        {
          this.savedPosition = this.position;
          flag = this.FillTag();
          if ((!flag))
          {
            return false;
          }
          this.position = this.savedPosition;
        }
      }
      else
      {
        int entry = SnappyDecoder.TagTable[tag];
        int offset = (int) (SnappyDecoder.ReadUInt32(this.input, this.position) & SnappyDecoder.Masks[entry >> 11]);
        int length = entry & 255;
        this.position += entry >> 11;
        int high = entry & 1792;
        flag = this.window.TryCopyMatch(high + offset, length);
        if ((!flag))
        {
          return false;
        }
        flag = this.end - this.position >= 5;
        if ((!flag))
        {
          this.savedPosition = this.position;
          flag = this.FillTag();
          if ((!flag))
          {
            return false;
          }
          this.position = this.savedPosition;
        }
      }
      return true;
    }

    public void ReadHeader()
    {
      try
      {
        this.uncompressedLength = this.ReadVarInt();
        this.window.SetLimit(this.uncompressedLength);
      }
      catch (System.IO.IOException ex)
      {
        throw new ArchiveException(ex);
      }
    }

    public long GetUncompressedLength()
    {
      long result = this.uncompressedLength;
      return result;
    }

    private long ReadVarInt()
    {
      long value = 0L;
      int shift = 0;
      while (shift < 32)
      {
        long remaining = this.source.RemainingLength();
        if (remaining == 0L)
        {
          break;
        }
        long next = this.source.ReadNextByte();
        value |= (next & 127L) << shift;
        if (next < 128L)
        {
          break;
        }
        shift += 7;
      }
      return value;
    }

    private bool FillTag()
    {
      int start = this.savedPosition;
      bool flag = start != this.end;
      if ((!flag))
      {
        this.input = new byte[1048576];
        int read = this.source.ReadInto(this.input, 0, this.input.Length);
        flag = read > 0;
        if ((!flag))
        {
          this.endOfInput = true;
          return false;
        }
        start = 0;
        this.end = start + read;
      }
      int tag = (int) this.input[start] & 255;
      int entry = SnappyDecoder.TagTable[tag];
      int needed = (entry >> 11) + 1;
      int available = this.end - start;
      flag = available >= needed;
      if ((!flag))
      {
        IoUtil.CopyRange(this.input, start, this.scratch, 0, available);
        while (available < needed)
        {
          int remaining = this.source.RemainingLength();
          if (remaining <= 0)
          {
            return false;
          }
          int count = Math.Min(needed - available, remaining);
          byte[] byteArray = new byte[count];
          this.source.ReadInto(byteArray, 0, byteArray.Length);
          IoUtil.CopyRange(byteArray, 0, this.scratch, available, count);
          available += count;
        }
        this.savedPosition = 0;
        this.input = this.scratch;
        this.end = needed;
      }
      else
      {
        flag = available >= 5;
        if ((!flag))
        {
          IoUtil.CopyRange(this.input, start, this.scratch, 0, available);
          this.input = this.scratch;
          this.savedPosition = 0;
          this.end = available;
        }
        else
        {
          this.savedPosition = 0;
        }
      }
      return true;
    }

    private static long ReadUInt32(byte[] data, int offset)
    {
      long num = ((data[offset] & 255) | ((data[offset + 1] & 255) << 8) | ((data[offset + 2] & 255) << 16) | ((data[offset + 3] & 255) << 24)) & 4294967295L;
      return num;
    }

    private static int[] TagTable = new int[]{
      1, 2052, 4097, 8193, 2, 2053, 4098, 8194, 3, 2054, 4099, 8195, 4, 2055, 4100, 8196,
      5, 2056, 4101, 8197, 6, 2057, 4102, 8198, 7, 2058, 4103, 8199, 8, 2059, 4104, 8200,
      9, 2308, 4105, 8201, 10, 2309, 4106, 8202, 11, 2310, 4107, 8203, 12, 2311, 4108, 8204,
      13, 2312, 4109, 8205, 14, 2313, 4110, 8206, 15, 2314, 4111, 8207, 16, 2315, 4112, 8208,
      17, 2564, 4113, 8209, 18, 2565, 4114, 8210, 19, 2566, 4115, 8211, 20, 2567, 4116, 8212,
      21, 2568, 4117, 8213, 22, 2569, 4118, 8214, 23, 2570, 4119, 8215, 24, 2571, 4120, 8216,
      25, 2820, 4121, 8217, 26, 2821, 4122, 8218, 27, 2822, 4123, 8219, 28, 2823, 4124, 8220,
      29, 2824, 4125, 8221, 30, 2825, 4126, 8222, 31, 2826, 4127, 8223, 32, 2827, 4128, 8224,
      33, 3076, 4129, 8225, 34, 3077, 4130, 8226, 35, 3078, 4131, 8227, 36, 3079, 4132, 8228,
      37, 3080, 4133, 8229, 38, 3081, 4134, 8230, 39, 3082, 4135, 8231, 40, 3083, 4136, 8232,
      41, 3332, 4137, 8233, 42, 3333, 4138, 8234, 43, 3334, 4139, 8235, 44, 3335, 4140, 8236,
      45, 3336, 4141, 8237, 46, 3337, 4142, 8238, 47, 3338, 4143, 8239, 48, 3339, 4144, 8240,
      49, 3588, 4145, 8241, 50, 3589, 4146, 8242, 51, 3590, 4147, 8243, 52, 3591, 4148, 8244,
      53, 3592, 4149, 8245, 54, 3593, 4150, 8246, 55, 3594, 4151, 8247, 56, 3595, 4152, 8248,
      57, 3844, 4153, 8249, 58, 3845, 4154, 8250, 59, 3846, 4155, 8251, 60, 3847, 4156, 8252,
      2049, 3848, 4157, 8253, 4097, 3849, 4158, 8254, 6145, 3850, 4159, 8255, 8193, 3851, 4160, 8256};

    private static long[] Masks = new long[]{0L, 255L, 65535L, 16777215L, 4294967295L};
  }
}
