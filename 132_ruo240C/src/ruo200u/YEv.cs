using System;

namespace ruo200u
{
  /// <summary>
  /// List (WQC) of YEH elements written as a SEQUENCE. JV writes the elements in list order and
  /// throws YKM 222 at the first element that is not a YEH. mU supplies a new YEH as the element
  /// type.
  /// </summary>
  internal sealed class YEv : WQC
  {

    public YEv() :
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
        if (!(this.ecf.c(index) is YEH))
          throw new YKM(222, "Type validation error in Extensions.");

        ((YEH)this.ecf.c(index)).JV(content);
      }

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override WQW mU()
    {
      return new YEH();
    }
  }
}
