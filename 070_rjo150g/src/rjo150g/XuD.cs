using System;

namespace rjo150g {

 /// <summary>
 /// Raises the attribute value to the power given by the parameter, 2 by default.
 /// </summary>
 internal class XuD : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([value])]'"
   + " desc='Returns the numeric attribute value raised to the power specified by the parameter value.'>"

   + "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"

   + "<input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' />"

   + "<output desc='Result of raising the attribute value to the specified power.'/>"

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
   double divBy = 2.0;
   string outs;
   if(paramValue != null && paramValue.Length > 0) {
    // A power that fails to parse falls back to 2.
    divBy = Xor.U(paramValue[0], 2.0);
   }

   // Works in doubles, so 2 raised to 0.5 gives about 1.414, and a negative base with a fractional
   // power gives NaN.
   outs = Xor.XC(Math.Pow(Xor.U(attrValue, 0.00), divBy));
   return outs;
  }
 }
}
