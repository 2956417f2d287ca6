using System;
using System.Globalization;

namespace rjo150g {

 /// <summary>
 /// Formats the attribute value as a percentage in en-US style, with 2 decimals by default.
 /// </summary>
 internal class Xup : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | percentage([integer_count])]'"
   + " desc='Returns the numeric value formatted as a percentage.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/>"

   + "<output desc='The original value formated as a percentage.'/>"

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
   int precision = 2;
   double value;
   NumberFormatInfo ni;
   string outs;
   if(paramValue != null && paramValue.Length > 0) {
    precision = Xor.AX(paramValue[0], 2);
   }

   value = Xor.U(attrValue, 0.00);
   // A fixed culture keeps the output the same on any machine: 0.1234 gives "12.34 %".
   ni = new CultureInfo("en-US", false).NumberFormat;
   // A negative precision keeps the default decimals of the culture instead of failing.
   if(precision >= 0) {
    ni.PercentDecimalDigits = precision;
   }

   // The "P" format multiplies by 100, so the value is read as a fraction.
   outs = value.ToString("P", ni);
   return outs;
  }
 }
}
