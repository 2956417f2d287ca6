using System;

namespace rjo150g {

 /// <summary>
 /// Subtracts the parameter from the attribute value, 1 by default.
 /// </summary>
 internal class Xun : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([value])]'"
   + " desc='Returns the difference between the numeric attribute value and the value specified by the parameter.'>"

   + "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"

   + "<input name='value' desc='The optional numeric value to subtract the attribute value by.' default='1' />"

   + "<output desc='Result of subtracting the specified parameter value from the attribute value .'/>"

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
   double subtractBy = 1.0;
   string outs;
   if(paramValue != null && paramValue.Length > 0) {
    // A parameter that fails to parse falls back to 1. A value that fails to parse counts as 0, so
    // an empty attribute with no parameter gives -1.
    subtractBy = Xor.U(paramValue[0], 1.0);
   }

   outs = Xor.XC(Xor.U(attrValue, 0.00) - subtractBy);
   return outs;
  }
 }
}
