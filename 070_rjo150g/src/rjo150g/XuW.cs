using System;
using System.Text.RegularExpressions;

namespace rjo150g {

 /// <summary>
 /// Removes every whitespace character, including tabs and line breaks.
 /// </summary>
 internal class XuW : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | nowhitespace() ]' "
   + "desc='Removes the white space from the string represented by the atttribute value.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<output desc='The string without the space.'/>"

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
   // The pattern has no letters or anchors, so these two options do not change what it matches.
   string s = Regex.Replace(attrValue, @"\s+", "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
   return s;
  }
 }
}
