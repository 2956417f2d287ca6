/*
 * Encodes and decodes a SEQUENCE of three WQR values, M, L and h. JV writes them in this order
 * into a buffer, applies ebw and appends the buffer to output. Pr reads them in the same order,
 * returns early at the first member whose y flag is false, and then finishes through K.
 */
namespace ruo200u
{
  internal sealed class YEO : WQW
  {
    internal WQR M = new WQR();
    internal WQR L = new WQR();
    internal WQR h = new WQR();

    public YEO() :
      base()
    {
      this.ebw = 48;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      this.M.JV(content);
      this.L.JV(content);
      this.h.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = this.M.PJ(data, offset);

      if (!this.M.y)
        return offset;

      offset = this.L.PJ(data, offset);

      if (!this.L.y)
        return offset;

      offset = this.h.PJ(data, offset);

      if (!this.h.y)
        return offset;

      offset = this.K(data, offset);
      return offset;
    }
  }
}
