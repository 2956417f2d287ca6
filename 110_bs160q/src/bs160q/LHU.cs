/*
 * Formats the numeric attribute value as an en-US percentage. The number of decimal places comes
 * from the first parameter, with 2 passed to LBL.w as its fallback.
 */
namespace bs160q 
{ 
  using System;
  using System.Globalization;
  internal class LHU : LBc, Ze
  {
    public String fx() {
      String def = "<rsb:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric " +
    "value formatted as a percentage.'><ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
    "<input name='count' desc='The optional number that indicates how many places to the right of the decimal " +
    "are displayed.' default='2'/><output desc='The original value formated as a percentage.'/></rsb:info>";
      return def;
    }

    public override String sQ(String attr, String[] parms)
    {
      int count = 2;
      if(parms != null && parms.Length > 0)
      {
        count = LBL.w(parms[0], 2);
      }      
      double val = LBL.A(attr, 0);
      // A new en-US culture without user overrides gives the same symbols on any machine, and its
      // NumberFormatInfo is writable, so the digit count can be changed.
      NumberFormatInfo nformat = new CultureInfo("en-US", false).NumberFormat;
      // A negative count keeps the culture's own default of two digits.
      if(count >= 0)
      {
        nformat.PercentDecimalDigits = count;
      }

      // "P" multiplies by 100, so 0.1234 with count 1 gives 12.3 followed by a percent sign.
      String retString = val.ToString("P", nformat);
      return retString;
    }
  }
}
