/*
 * Checks whether the attribute value lies in the inclusive range given by the first two
 * parameters, all converted through Uni.W with 0.0. It returns the third parameter (default
 * "true") or the fourth (default "false").
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class Uyy : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'>" +
           "<ns prefix=Math             name=http://www.formatters.example/formatters/math />" +
           "<input name='lowvalue' desc='The lower bound of the range to check.' required='true' />" +
           "<input name='highvalue' desc='The higher bound of the range to check.' required='true' />" +
           "<input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  />" +
           "<input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' />" +
           "<output desc='The string true/false or ifbetween/ifnotbetween as described.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      // Both bounds are required, so fewer than two parameters fail with UgQ before any
      // conversion.
      if (b.Length < 2) throw new UgQ(Uni.fM(this), "You must set two parameters.");
      double d   = Uni.W(a, 0.0);
      double low = Uni.W(b[0], 0.0);
      double high = Uni.W(b[1], 0.0);
      String ifBetween = ((b != null && b.Length > 2) ? b[2] : "true");
      String ifNotBetween = ((b != null && b.Length > 3) ? b[3] : "false");
      // Both ends are inclusive, so converted values 1, 1 and 10 give ifBetween. Bounds are not
      // reordered: a low above the high, such as 10 and 1, makes every value ifNotBetween.
      String res = ((d >= low && d <= high) ? ifBetween : ifNotBetween);
      return res;
    }
  }
}
