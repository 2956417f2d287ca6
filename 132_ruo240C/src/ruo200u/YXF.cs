/*
 * Encodes and decodes a SEQUENCE made of a version r, a YWl value H, a YYS value Q and a YWS value
 * T under tag 160. Pr reads all four members in this order, returns early at the first member
 * whose y flag is false, and otherwise finishes through K.
 */
namespace ruo200u
{
  internal sealed class YXF : WQW
  {
    internal YWz r = new YWz();
    internal YWl H = new YWl();
    internal YYS Q = new YYS();
    internal YWS T = new YWS();

    public YXF() :
      base()
    {
      this.ebw = 48;
      // Unlike the optional members tagged 160 elsewhere, T is written unconditionally and is
      // required when decoding.
      this.T.ebw = 160;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      r.JV(content);
      H.JV(content);
      Q.JV(content);
      T.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = r.PJ(data, offset);

      if (!this.r.y)
        return offset;

      offset = this.H.PJ(data, offset);

      if (!this.H.y)
        return offset;

      offset = this.Q.PJ(data, offset);

      if (!this.Q.y)
        return offset;

      offset = this.T.PJ(data, offset);

      if (!this.T.y)
        return offset;

      offset = this.K(data, offset);
      return offset;
    }
  }
}
