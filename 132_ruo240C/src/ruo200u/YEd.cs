/*
 * List (WQC) of WQb elements written as a SEQUENCE. JV writes the elements in list order and
 * throws YKM 222 at the first element that is not a WQb. mU supplies a new WQb as the element
 * type.
 */
using System;

namespace ruo200u
{
  internal sealed class YEd : WQC
  {

    public YEd() :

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
        if (!(ecf.c(index) is WQb))
          throw new YKM(222, "Type validation error in ExtKeyUsage.");

        ((WQb)this.ecf.c(index)).JV(content);
      }

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override WQW mU()
    {
      return new WQb();
    }
  }
}
