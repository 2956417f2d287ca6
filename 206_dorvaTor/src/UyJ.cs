/*
 * Converts the attribute value and the first parameter through Uni.W with 0.0. Returns the second
 * parameter (default "true") when the value is strictly greater, else the third (default "false").
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class UyJ : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "(value[, ifgreater][, ifnotgreater])]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'>" +
           "<ns prefix=Math             name=http://www.formatters.example/formatters/math />" +
           "<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />" +
           "<input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  />" +
           "<input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' />" +
           "<output desc='The string true/false or ifgreater/ifnotgreater as described.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      // A missing comparison value fails with UgQ before any conversion is attempted.
      if (b.Length < 1) throw new UgQ(Uni.fM(this), "You must set one parameter.");
      double d = Uni.W(a, 0.0);
      double d2 = Uni.W(b[0], 0.0);
      String ifGreater = ((b != null && b.Length > 1) ? b[1] : "true");
      String ifNotGreater = ((b != null && b.Length > 2) ? b[2] : "false");
      // The test is strict: converted values 5 and 5 give ifNotGreater, while 6 and 5 give
      // ifGreater. A NaN on either side also gives ifNotGreater.
      String res = ((d > d2) ? ifGreater : ifNotGreater);
      return res;
    }
  }
}
