/*
 * Formatter that returns a regular-expression match from the attribute value. It returns either
 * the first match or the match at a zero-based index, and options are read from a free-form third
 * parameter. Lh validates the inputs, assembles RegexOptions by keyword search, and then uses
 * Regex.Match or Regex.Matches depending on whether an index was supplied.
 */
using System;
using System.Text.RegularExpressions;

namespace rjo150g {
 
 internal class Xua : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(pattern[, index][, option])]'"
   + " desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='pattern' desc='The regular expression pattern to match.' required='true' />"
   + "<input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/>"
   + "<input name='option'   desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' />"

   + "<output                     desc='The result of the regular expression match.'/>"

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
   int index;
   RegexOptions options;
   string optionsValue;
   Regex re;
   MatchCollection ms;

   // The pattern is required.
   if(paramValue.Length < 1) {
    throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
   }

   // When Xor.Xk reports true for the value, it is returned unchanged.
   if(Xor.Xk(attrValue)) {
    return attrValue;
   }

   // When Xor.Xk reports true for the pattern, no matching is attempted and the result is empty.
   if(Xor.Xk(paramValue[0])) {
    return "";
   }

   // -1 marks "no index given" and selects the single-match path below.
   index = -1;
   if(paramValue.Length > 1) {
    // An explicit index is parsed with Xor.AX, which falls back to 0.
    index = Xor.AX(paramValue[1], 0);
   }

   options = RegexOptions.None;
   if(paramValue.Length > 2) {
    // Options are found by substring search in the lowercased text, so their case and separators
    // do not matter. Names outside these four are ignored.
    optionsValue = paramValue[2].ToLower();
    if(optionsValue.IndexOf("singleline") >= 0) {
     options |= RegexOptions.Singleline;
    }

    if(optionsValue.IndexOf("multiline") >= 0) {
     options |= RegexOptions.Multiline;
    }

    if(optionsValue.IndexOf("ignorecase") >= 0) {
     options |= RegexOptions.IgnoreCase;
    }

    if(optionsValue.IndexOf("ignorepatternwhitespace") >= 0) {
     options |= RegexOptions.IgnorePatternWhitespace;
    }
   }

   // Both a missing index and an explicitly negative one take this path. Match.Value is an empty
   // string when nothing matches.
   if(index<0) {
    return Regex.Match(attrValue, paramValue[0], options).Value;
   }

   // Every match is collected so that the indexed one can be picked; for pattern \d on "a1b2",
   // index 1 returns "2".
   re = new Regex(paramValue[0], options);
   ms = re.Matches(attrValue);
   // An index past the last match yields an empty string rather than throwing.
   if(index >= ms.Count) {
    return "";
   }

   return ms[index].Value;
  }
 }
}
