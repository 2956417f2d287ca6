/*
 * Encodes and decodes a SEQUENCE of three WQX values, v, T and W, in that order. Pr returns early
 * at the first member whose y flag is false and otherwise finishes through K.
 */
namespace ruo200u
{
  internal sealed class YEg : WQW
  {
    internal WQX v = new WQX();
    internal WQX T = new WQX();
    internal WQX W = new WQX();

    public YEg() :

      base()
    {
      this.ebw = 48;
    }
    public override void JV(WQM output)
    {
      WQM content = new WQM();

      this.v.JV(content);
      this.T.JV(content);
      this.W.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = this.v.PJ(data, offset);

      if (!this.v.y)
        return offset;

      offset = this.T.PJ(data, offset);

      if (!this.T.y)
        return offset;

      offset = this.W.PJ(data, offset);

      if (!this.W.y)
        return offset;

      offset = this.K(data, offset);
      return offset;
    }
  }
}
