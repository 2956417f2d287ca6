using System;

namespace rjo150g {

 /// <summary>
 /// Returns the remainder of the attribute value divided by the parameter.
 /// </summary>
 internal class Xum : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(value)]'"
   + " desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'>"

   + "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"

   + "<input name='value' desc='The number to divide the attribute value by.' required='true' />"

   + "<output desc='The modulus of the attribute value divided by the specified parameter.'/>"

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
   string outs;
   if(paramValue.Length < 1) {
    throw new XHa(Xor.EQ(this), "You must set one parameter.");
   }

   // A value that fails to parse counts as 0 and a divisor that fails to parse counts as 1. With
   // doubles, 7.5 % 2 gives 1.5.
   outs = Xor.XC(Xor.U(attrValue, 0.00) % Xor.U(paramValue[0], 1.00));
   return outs;
  }
 }
}
