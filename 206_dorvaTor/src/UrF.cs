/*
 * Rounds the attribute value down to a whole number by passing it through Uni.W with 0.0, then
 * Math.Floor, then Uni.MV.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class UrF : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'>" +
           "<ns prefix=Math             name=http://www.formatters.example/formatters/math />" +
           "<output desc='The largest integer greater than or equal to the specified attribute value.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      // Math.Floor rounds toward negative infinity, so 2.7 becomes 2 and -2.5 becomes -3.
      String res = Uni.MV(Math.Floor(Uni.W(a,0.0)));
      return res;
    }
  }
}
