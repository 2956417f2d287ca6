/*
 * Reads a date from the attribute value and returns one numeric component of it, which fx
 * describes as the month from 1 to 12. The attribute, Lpt.Y() and an optional format from the
 * first parameter go to LBL.D, with null passed when there is no format. The X() of the resulting
 * Lpt is turned into text by LBL.BJ.
 */
namespace bs160q 
{ 
  using System;
  internal class LHS : LBc, Ze
  {
    public String fx() {
      String val = "<rsb:info title='[rss:attr | " + LBL.gV(this) +
      "([inputformat])]' desc='Returns the month component expressed as " +
      "a value between 1 and 12 of the date represented by the attribute value.'>" +
      "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" +
      "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
      "<output desc='The number representation of the month of the year.'/></rsb:info>";

      return val;
    }

    public override String sQ(String attr, String[] parms)
    {
      try
      {
        String input_format = null;
        if(parms!=null && parms.Length > 0) {
          input_format = parms[0];
        }
        Lpt date = LBL.D(attr, Lpt.Y(), input_format);
        String value = LBL.BJ(date.X());
        return value;
      }
      catch(Exception  ex)
      {
        throw new Lva(LBL.gV(this), LBL.gM(ex));
      }
    }
  
  }
}
