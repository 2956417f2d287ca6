using System;

namespace rjo150g {

 /// <summary>
 /// Multiplies the attribute value by the parameter, 2 by default.
 /// </summary>
 internal class Xul : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([value])]'"
   + " desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'>"

   + "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"

   + "<input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/>"

   + "<output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/>"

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
   double temp, mulBy=2.0;
   string outs;
   // A value that fails to parse counts as 0, so the result is 0 whatever the factor.
   temp = Xor.U(attrValue, 0.00);
   if(paramValue != null && paramValue.Length > 0) {
    // A factor that fails to parse falls back to 2.
    mulBy = Xor.U(paramValue[0], 2.0);
   }

   outs = Xor.XC(temp * mulBy);
   return outs;
  }
 }
}
