namespace DataProvider
{
  internal sealed class WriteProgressSink : ProgressHandlerBase, IBlockWriter
  {
    internal ProgressTracker3 handler;

    public WriteProgressSink(ProgressTracker3 handler)
    {
      this.handler = handler;
    }

    public void OnPartBlock(byte[] data, string name, long position, int length)
    {
      bool flag = this.handler != null;
      if ((flag))
      {
        this.handler.NQ(position, length);
      }
    }

    public void OnPartList(string[] names, bool[] selected)
    {
    }

    public void OnPartDetail(string name, int index, int count, string text, bool[] selected)
    {
    }

    public void OnPartFlags(int index, bool[] flags)
    {
    }

    public void OnPartIndex(int index)
    {
    }
  }
}
