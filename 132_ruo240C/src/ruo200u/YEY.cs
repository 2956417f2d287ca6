/*
 * Encodes and decodes a SEQUENCE of a YYO value S followed by a YEW value fed. Pr returns early at
 * the first member whose y flag is false and otherwise finishes through K.
 */
namespace ruo200u
{
  internal sealed class YEY : WQW
  {
    internal YYO S = new YYO();
    internal YEW fed = new YEW();

    public YEY() :
      base()
    {
      this.ebw = 48;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      this.S.JV(content);
      this.fed.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = this.S.PJ(data, offset);

      if (!this.S.y)
        return offset;

      offset = this.fed.PJ(data, offset);
      if (!this.fed.y)
        return offset;

      offset = this.K(data, offset);
      return offset;
    }
  }
}
