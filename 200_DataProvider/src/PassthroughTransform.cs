namespace DataProvider
{
  internal sealed class PassthroughTransform : BufferedTransform
  {
    public PassthroughTransform()
    {
      this.SetBlockSize(2);
    }

    public override void FlushBlock(byte[] data, int offset, int length)
    {
      this.SetBlockSize(0);
    }
  }
}
