using System;

namespace rjo150g {

 /// <summary>
 /// Returns "true" if either the attribute value or the parameter reads as true, and "false"
 /// otherwise.
 /// </summary>
 internal class Xuv : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | or(value)]'"
   + " desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'>"

   + "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"

   + "<input name='value' desc='The boolean value to compare by.' required='true' />"

   + "<output desc='The binary OR of the two inputs.'/>"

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
    throw new XHa(Xor.EQ(this), "You must provide at least one parameter.");
   }

   // A value that cannot be read as a boolean throws; the throw is swallowed and counts as false,
   // so the other side can still decide.
   try {
    if(Xor.Ak(attrValue, false)) {
     outs = "true";
     return outs;
    }
   } catch(Exception) {
   }

   // Only reached when the attribute value is not true, so the result is true as soon as one side
   // is true.
   try {
    if(Xor.Ak(paramValue[0], false)) {
     outs = "true";
     return outs;
    }
   } catch(Exception) {
   }

   outs = "false";
   return outs;
  }
 }
}
