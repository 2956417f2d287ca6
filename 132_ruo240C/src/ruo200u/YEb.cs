/*
 * Encodes and decodes a SEQUENCE of a version S followed by a YYY value feg. Pr returns early at
 * the first member whose y flag is false and otherwise finishes through K.
 */
namespace ruo200u
{
  internal sealed class YEb : WQW
  {
    internal YWz S = new YWz();
    internal YYY feg = new YYY();

    public YEb() :
      base()
    {
      this.ebw = 48;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      this.S.JV(content);
      this.feg.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = this.S.PJ(data, offset);

      if (!this.S.y)
        return offset;

      offset = this.feg.PJ(data, offset);
      if (!this.feg.y)
        return offset;

      offset = this.K(data, offset);
      return offset;
    }
  }
}
