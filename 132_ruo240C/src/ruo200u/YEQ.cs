/*
 * Encodes and decodes a SEQUENCE of two WQR values, v and T, in that order. Pr returns early at
 * the first member whose y flag is false and otherwise finishes through K.
 */
namespace ruo200u
{
  internal sealed class YEQ : WQW
  {
    internal WQR v = new WQR();
    internal WQR T = new WQR();

    public YEQ() :

      base()
    {
      this.ebw = 48;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      this.v.JV(content);
      this.T.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = v.PJ(data, offset);

      if (!this.v.y)
        return offset;

      offset = this.T.PJ(data, offset);

      if (!this.T.y)
        return offset;

      offset = this.K(data, offset);
      return offset;
    }
  }
}
