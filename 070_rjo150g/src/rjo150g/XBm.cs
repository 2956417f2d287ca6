/*
 * Formatter that replaces every occurrence of one string in the attribute value with another. The
 * search text can optionally be given as a hexadecimal character code. Lh validates the
 * parameters, converts the hex form through HexToChar when asked, and hands value, search text and
 * replacement to Xor.P.
 */
using System;

namespace rjo150g {
 internal class XBm : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]'"
   + " desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='oldvalue' desc='The string to be replaced.' required='true' />"
   + "<input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' />"

   + "<input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' />"
   + "<output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/>"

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
   // Both the search text and the replacement are required.
   if(paramValue.Length < 2) {
    throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
   }

   if(Xor.Xk(attrValue)) {
    outs = attrValue;
    return outs;
   }

   // The ishex flag is compared case-insensitively. The converted text is written into
   // paramValue[0], so the caller's array is changed.
   if(paramValue.Length > 2 && "true".Equals(paramValue[2].ToLower())) {
    paramValue[0] = HexToChar(paramValue[0]);
   }

   // An empty search string returns the replacement text alone, not the attribute value.
   if (paramValue[0] == "") {
    outs = paramValue[1];
    return outs;
   }

   attrValue = Xor.P(attrValue, paramValue[0], paramValue[1]);
   outs = attrValue;
   return outs;
  }
  /// <summary>
  /// Parses the text as base 16 and returns the single character with that code; for "41" this
  /// gives 65, which is "A". Convert throws on text that is not hex or on codes above 0xFFFF.
  /// </summary>
  private string HexToChar(string val) {
   int c = Convert.ToInt32(val, 16);
   string s = Convert.ToChar(c).ToString();
   return s;
  }
 }
}
