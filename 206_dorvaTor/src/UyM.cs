/*
 * Converts the attribute value and the first parameter through Uni.W with 0.0. Returns the second
 * parameter (default "true") when they are equal, else the third (default "false").
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class UyM : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | isequal(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'>" +
           "<ns prefix=Math             name=http://www.formatters.example/formatters/math />" +
           "<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />" +
           "<input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  />" +
           "<input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' />" +
           "<output desc='The string true/false or ifequal/ifnotequal as described.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      // A missing comparison value fails with UgQ before any conversion is attempted.
      if (b.Length < 1) throw new UgQ(Uni.fM(this), "You must set one parameter.");
      double d = Uni.W(a, 0.0);
      double d2 = Uni.W(b[0], 0.0);
      String ifEqual = ((b != null && b.Length > 1) ? b[1] : "true");
      String ifNotEqual = ((b != null && b.Length > 2) ? b[2] : "false");
      // This is exact double equality: converted 2 and 2.0 are equal, but values differing in the
      // last bit are not. NaN never equals anything, so it gives ifNotEqual.
      String res = ((d == d2) ? ifEqual : ifNotEqual);
      return res;
    }
  }
}
