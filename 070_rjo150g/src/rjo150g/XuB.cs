using System;

namespace rjo150g {

 /// <summary>
 /// Returns the month, from 1 to 12, of a date read from the attribute value.
 /// </summary>
 internal class XuB : Xon, jr {

  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([inputformat])]' "
   + "desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'>"

   + "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />"

   + "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"

   + "<output desc='The number representation of the month of the year.'/>"
   + "</rsb:info>";
   return info;
  }

  /**
   * Formatter method.
   *
   * @param attrValue original value which needs to be formatted
   * @param paramValue an array of all the passed in parameters
   * @return formatted value
   */
  public override string Lh(string attrValue, string[] paramValue) {
   string inputFormat;
   XoH date;

   try {
    inputFormat = null;
    if(paramValue != null && paramValue.Length > 0) {
     // A null format is passed on when no format is given; the format is then detected from the
     // value.
     inputFormat = paramValue[0];
    }
    date = Xor.C(attrValue, XoH.g(), inputFormat);
    return Xor.Xl(date.X());
   } catch(Exception e) {
    // Any parse failure is rethrown as XHa under this function's name, so callers see one error
    // type.
    throw new XHa(Xor.EQ(this), Xor.Ek(e));
   }
  }
 }
}
