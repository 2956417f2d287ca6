using System;

namespace rjo150g {

 /// <summary>
 /// Joins all the values of a multi-valued attribute with a delimiter, "," by default.
 /// </summary>
 internal class XuZ : jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | print([delim])]'"
   + " desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/>"

   + "<output desc='The concatenated values.'/>"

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
  public string Lh(string[] attrValue, string[] paramValue) {
   string delim;
   string combinedValue;
   int i;
   string outs;
   // Unlike the other functions, this one throws on a null or empty attribute instead of returning
   // it.
   if(attrValue == null || attrValue.Length < 1) {
    throw new XHa(Xor.EQ(this), "Attribute value is required.");
   }

   delim = ",";
   if(paramValue != null && paramValue.Length > 0) {
    // An empty delimiter given as the parameter is used as it is, so the values are joined with
    // nothing between them.
    delim = paramValue[0];
   }

   combinedValue = "";
   for(i=0; i < attrValue.Length; i++) {
    // The delimiter goes only between values, so ["a","b","c"] gives "a,b,c".
    combinedValue = combinedValue + attrValue[i] + (i == attrValue.Length-1 ? "" : delim);
   }

   outs = combinedValue;
   return outs;
  }
 }
}
