/*
 * Encodes and decodes a SEQUENCE of a YXF value T, a YWp value o and a WQS value N, in that order.
 * Pr returns early at the first member whose y flag is false and otherwise finishes through K.
 */
namespace ruo200u
{
  internal sealed class YXu : WQW
  {
    internal YXF T = new YXF();
    internal YWp o = new YWp();
    internal WQS N = new WQS();

    public YXu() :
      base()
    {
      this.ebw = 48;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      this.T.JV(content);
      this.o.JV(content);
      this.N.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = T.PJ(data, offset);

      if (!this.T.y)
        return offset;

      offset = this.o.PJ(data, offset);

      if (!this.o.y)
        return offset;

      offset = this.N.PJ(data, offset);

      if (!this.N.y)
        return offset;

      offset = this.K(data, offset);
      return offset;
    }
  }
}
