/*
 * Returns the square root of the numeric attribute value as text through LBL.BC. The attribute is
 * read by LBL.A with 0 as fallback.
 */
namespace bs160q 
{ 
  using System;
  internal class Lij : LBc, Ze
  {
    public String fx() {
      String val = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' desc='Returns the square root of the numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The square root of the attribute value.'/></rsb:info>";
      return val;
    }

    public override String sQ(String attr, String[] parms)
    {
      
    // "16" gives 4 before formatting, and a negative value gives NaN from Math.Sqrt.
    string val = LBL.BC(Math.Sqrt(LBL.A(attr, 0)));
    return val;
    }
  }
}
