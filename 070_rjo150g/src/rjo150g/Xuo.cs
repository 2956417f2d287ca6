using System;

namespace rjo150g {

 /// <summary>
 /// Rounds the attribute value to a number of decimal places, 2 by default.
 /// </summary>
 internal class Xuo : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([integer_value])]'"
   + " desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'>"

   + "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"

   + "<input name='value' desc='The optional number of decimal places. Default is 2.' default='2' />"

   + "<output desc='Result of rounding the attribute value to the specified number of decimal places.'/>"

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
   int divBy = 2;
   double temp;
   string outs;

   if(paramValue != null && paramValue.Length > 0) {
    divBy = Xor.AX(paramValue[0], 2);
   }

   temp = Xor.U(attrValue, 0.00);
   // Scales the value, rounds it to a whole number, then scales it back. For 3.14159 with 2
   // places: 314.159 rounds to 314, which gives 3.14.
   temp = temp * Math.Pow(10, divBy);
   // Math.Round with no mode rounds halves to even, so 0.125 at 2 places gives 0.12.
   temp = Math.Round(temp);
   temp = temp / Math.Pow(10, divBy);
   outs = Xor.XC(temp);
   return outs;
  }
 }
}
