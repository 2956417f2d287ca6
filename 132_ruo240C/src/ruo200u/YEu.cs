using System;

namespace ruo200u
{
  /// <summary>
  /// List (WQC) of YEK elements written under tag 49. JV writes the elements in list order and
  /// throws YKM 222 at the first element that is not a YEK. mU supplies a new YEK as the element
  /// type.
  /// </summary>
  internal sealed class YEu : WQC
  {
    public YEu() :
      base()
    {
      this.ebw = 49;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();
      int index = 0;

      for (; index < this.ecf.i(); index++)
      {
        if (!(this.ecf.c(index) is YEK))
          throw new YKM(222, "Type validation error in SignerInfos.");

        ((YEK)this.ecf.c(index)).JV(content);
      }

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override WQW mU()
    {
      return new YEK();
    }
  } // class YEu
}
