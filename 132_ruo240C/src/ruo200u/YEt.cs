using System;

namespace ruo200u
{
  /// <summary>
  /// List (WQC) of YEg elements written as a SEQUENCE. JV writes the elements in list order and
  /// throws YKM 222 at the first element that is not a YEg. mU supplies a new YEg as the element
  /// type.
  /// </summary>
  internal sealed class YEt : WQC
  {
    public YEt() :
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
        if (!(this.ecf.c(index) is YEg))
          throw new YKM(222, "Type validation error in OtherPrimeInfos.");

        ((YEg)this.ecf.c(index)).JV(content);
      }

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override WQW mU()
    {
      return new YEg();
    }
  }
}
