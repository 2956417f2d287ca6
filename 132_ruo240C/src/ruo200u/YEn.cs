using System;

namespace ruo200u
{
  /// <summary>
  /// List (WQC) of YES entries written as a SEQUENCE. JV writes the entries in list order and
  /// throws YKM 222 at the first entry that is not a YES. mU supplies a new YES as the element
  /// type.
  /// </summary>
  internal sealed class YEn : WQC
  {

    public YEn() :
      base()
    {
      this.ebw = 48;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();
      int index = 0;

      for (; index < this.ecf.i(); index++)
      {
        if (!(this.ecf.c(index) is YES))
          throw new YKM(222, "Type validation error in Extensions.");

        ((YES)this.ecf.c(index)).JV(content);
      }

      content.v(this.ebw);
      output.O(content.HR());

    }

    protected internal override WQW mU()
    {
      return new YES();
    }
  }
}
