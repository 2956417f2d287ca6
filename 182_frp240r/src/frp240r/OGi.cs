using frp240r.YuM;

#nullable disable
namespace frp240r
{
  /// <summary>
  /// Passes each incoming chunk through its YOl stage first, then feeds the output blocks to the
  /// base header and length parsing.
  /// </summary>
  internal sealed class OGi : OGX
  {
    private YOl decompressor;
    private byte[] buffer = new byte[4096];

    public OGi()
    {
      this.decompressor = new YOl((OTV) null);
    }

    protected internal override void GA(byte[] data, int offset, int count, bool singleByte)
    {
      byte[] input = data;
      // The stage is given a whole array, so only a partial slice is copied out first.
      if (offset != 0 || count != data.Length)
      {
        input = new byte[count];
        System.Array.Copy(data, offset, input, 0, count);
      }
      this.decompressor.V(new OKE(input));
      int Dest;
      // Blocks of up to 4096 bytes are drained until u returns -1.
      while (-1 != (Dest = this.decompressor.u(this.buffer)))
        base.GA(this.buffer, 0, Dest, false);
    }
  }
}
