/*
 * Formatter that right-justifies the attribute value to a width taken from the first parameter. It
 * pads on the left with the first character of the optional second parameter, or with a space. xM
 * describes these inputs, and Lh builds the padding one character at a time.
 */
using System;

namespace rjo150g {

 internal class XBD : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | rjust(integer_width[, character])]'"
   + " desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='width'     desc='The total width of the output string.' required='true'/>"

   + "<input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' />"

   + "<output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/>"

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
   char c;
   int len, diff;
   string str;
   int i;
   string outs;
   if(paramValue.Length < 1) {
    throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
   }
   // Space is the fill character unless a second parameter is given.
   c = ' ';
   if(paramValue.Length > 1) {
    // Only the first character of the second parameter is used; longer text is ignored.
    c = paramValue[1][0];
   }

   // The width comes from Xor.AX with fallback 0.
   len = Xor.AX(paramValue[0], 0);
   // A width not larger than the current length returns the value unchanged.
   if(attrValue.Length < len) {
    // For "ab", width 5 and fill '*', diff is 3, so the result is "***ab".
    diff = len - attrValue.Length;
    str  = "";
    for(i = 0; i < diff; i++) {
     str += c;
    }
    outs = str + attrValue;
   } else {
    outs = attrValue;
   }

   return outs;
  }
 }
}
