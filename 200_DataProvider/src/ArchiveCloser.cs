namespace DataProvider
{
  internal sealed class ArchiveCloser : StreamWrapper
  {
    private StreamWrapper source;

    private int format;

    private SnappyDecoder decoder;

    private FramedSnappyStream framedStream;

    private bool ownsStream;

    public override int ReadNextByte()
    {
      int result;
      bool flag = this.format != 0;
      if ((!flag))
      {
        result = this.decoder.ReadNextByte();
      }
      else
      {
        result = this.framedStream.ReadNextByte();
      }
      return result;
    }

    public override int ReadInto(byte[] target, int offset, int count)
    {
      int result;
      bool flag = this.format != 0;
      if ((!flag))
      {
        result = this.decoder.ReadInto(target, offset, count);
      }
      else
      {
        result = this.framedStream.ReadInto(target, offset, count);
      }
      return result;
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
  }
}
