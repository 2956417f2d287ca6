/*
 * Formatter that replaces every regular-expression match in the attribute value, optionally only
 * from a starting character index. Lh checks the parameters and short-circuits the empty cases. It
 * then splits the value around the start index and runs the regex only over the second part.
 */
using System;
using System.Text.RegularExpressions;

namespace rjo150g {

 internal class XBa : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]'"
   + " desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='search'        desc='The regular expression to search with.'   required=true />"
   + "<input name='replacewith'   desc='The text to replace the match with.'      required=true />"
   + "<input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' />"
  
   + "<output                     desc='The regex replaced string.'/>"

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
   int startAt;
   string first, rest;
   Regex re;
   string outs;
   // The pattern and the replacement are both required.
   if(paramValue.Length < 2) {
    throw new XHa(Xor.EQ(this), "You must provide both the search string and the replacement text to regexreplace.");
   }

   // When Xor.Xk reports true for the value, it is returned as is and no regex is built.
   if(Xor.Xk(attrValue)) {
    outs = attrValue;
    return outs;
   }
   // Without a third parameter the replacement starts at index 0; a bad number falls back to 0
   // through Xor.AX.
   startAt = 0;
   if(paramValue.Length > 2) {
    startAt = Xor.AX(paramValue[2], 0);
   }

   // An empty pattern returns the replacement text itself, discarding the attribute value
   // entirely.
   if(paramValue[0] == "") {
    outs = paramValue[1];
    return outs;
   }

   // first and rest are built around startAt. Only rest goes through the regex, and first is
   // prepended unchanged, so text before startAt is never altered.
   first = Xry.P(attrValue, 0, startAt);
   rest  = Xry.a(attrValue, startAt);

   // Multiline lets ^ and $ match at every line break. The pattern is compiled on each call.
   re = new Regex(paramValue[0], RegexOptions.Multiline);
   rest = re.Replace(rest, paramValue[1]);

   outs = first+rest;
   return outs;
  }
 }
}
