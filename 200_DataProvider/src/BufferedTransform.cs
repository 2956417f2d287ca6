namespace DataProvider
{
  internal class BufferedTransform
  {
    public BufferedTransform()
    {
      this.Reset();
    }

    public bool IsEmpty()
    {
      bool result = this.blockSize == 0;
      return result;
    }

    public void Reset()
    {
      this.builder.s();
      this.blockSize = 0;
      this.offset = 0;
    }

    public void SetBlockSize(int size)
    {
      this.blockSize = size;
    }

    public int Process(byte[] data, int start, int count)
    {
      int num = start;
      this.builder.H(data, count);
      while ((this.blockSize > 0 && count > 0))
      {
        int value = this.builder.x() - this.offset;
        bool lessTestResult = this.blockSize <= value;
        if ((lessTestResult))
        {
          int num2 = count + this.blockSize + this.offset - this.builder.x();
          num += num2;
          count -= num2;
          int value2 = this.blockSize;
          this.FlushBlock(this.builder.l(), this.offset, value2);
          this.offset += value2;
        }
        else
        {
          num += count;
          count = 0;
          break;
        }
      }
      int num3 = num - start;
      return num3;
    }

    public virtual void FlushBlock(byte[] data, int offset, int length)
    {
    }

    private int blockSize;
    private int offset;
    private TextBuilder builder = new TextBuilder();
  }
}
