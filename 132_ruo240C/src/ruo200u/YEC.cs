/*
 * Encodes and decodes a SEQUENCE (tag 48) that holds an object identifier K followed by a value
 * fek. While decoding, the identifier string read into K picks the element type fek decodes into:
 * WQn for the first listed identifier and WQH for the second. For any other identifier, fek is not
 * read. JV writes K and then fek into a buffer, applies ebw to the buffer and appends it to
 * output.
 */
using System;

namespace ruo200u
{
  internal sealed class YEC : WQW
  {

    internal WQb K = new WQb();
    internal YYX fek = new YYX(160);

    public YEC() :
      base()
    {
      this.ebw = 48;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      this.K.JV(content);
      this.fek.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = this.K.PJ(data, offset);

      if (!this.K.y)
        return offset;

      YKM error = null;

      // The identifier must be read before this point because it decides fek's inner type. An
      // unmatched identifier skips fek, and decoding goes straight to base.K.
      if (this.K.S.Equals("1.3.6.1.4.1.311.20.2.3"))
      {
        offset = this.fek.S(data, offset, new WQn());

        if (!this.fek.y)
          return offset;
      }
      else if (this.K.S.Equals("1.3.6.1.4.1.311.25.1"))
      {
        offset = this.fek.S(data, offset, new WQH());

        if (!this.fek.y)
          return offset;
      }
      else
      {
        error = new YKM(224, "Unrecognized Content-Type object identifier " + this.K.S);
      }

      offset = base.K(data, offset);
      return offset;
    }
  }
}
