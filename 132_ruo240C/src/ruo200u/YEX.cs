/*
 * Encodes and decodes a SEQUENCE made of a version S, a YEE value fee and a YYb value fef, in that
 * order. The second constructor builds fef from a YFi source. Pr returns early at the first member
 * whose y flag is false and otherwise finishes through K.
 */
namespace ruo200u
{
  internal sealed class YEX : WQW
  {
    internal YWz S = new YWz();
    internal YEE fee = new YEE();
    internal YYb fef = new YYb();

    public YEX() :
      base()
    {
      this.ebw = 48;
    }

    /// <summary>
    /// Neither constructor sets S.S, so the version keeps the value YWz starts with.
    /// </summary>
    public YEX(YFi source)
    {
      this.ebw = 48;
      this.fef = new YYb(source);
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();
      this.S.JV(content);
      this.fee.JV(content);
      this.fef.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = this.S.PJ(data, offset);

      if (!this.S.y)
        return offset;

      offset = this.fee.PJ(data, offset);

      if (!this.fee.y)
        return offset;

      offset = this.fef.PJ(data, offset);

      if (!this.fef.y)
        return offset;

      offset = this.K(data, offset);
      return offset;
    }
  }
}
