/*
 * Formatter that splits the attribute value on a delimiter and returns one token chosen by a
 * one-based index. A positive index counts from the right and a negative one counts from the left.
 * Lh maps either form onto an array position and returns an empty string when the index is out of
 * range.
 */
using System;

namespace rjo150g {

 internal class XBo : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | rsplit(delimiter, integer_index)]'"
   + " desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' />"

   + "<input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' />"
  
   + "<output desc='The requested token.'/>"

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
   int i;
   string delim;
   string[] tokens;
   int num;
   string outs;
   if(paramValue.Length < 2) {
    throw new XHa(Xor.EQ(this), "You must set two paramters.");
   }

   // The index comes from Xor.AX with fallback 1, which means the last token.
   i        = Xor.AX(paramValue[1], 1);
   // Index 0 has no meaning in either direction, so it yields an empty string, as does a value for
   // which Xor.Xk reports true.
   if(i == 0 || Xor.Xk(attrValue)) {
    outs = "";
    return outs;
   }

   // When Xor.Xk reports true for the delimiter, a single space is used instead.
   delim    = Xor.Xk(paramValue[0])
    ? " "
    : paramValue[0];
   tokens   = Xor.n(attrValue, false, delim);
   num      = tokens.Length;
   // For tokens [a, b, c], i = 1 maps to 2 ("c") and i = 3 maps to 0 ("a").
   if(i >= 1 && i <= num) {
    i = num - i;
   } else if(!(i < 0 && num + i >= 0)) {
    outs = "";
    return outs;
   } else {
    // For tokens [a, b, c], i = -1 maps to 0 ("a") and i = -3 maps to 2 ("c").
    i = -1 - i;
   }

   outs = tokens[i];
   return outs;
  }
 }
}
