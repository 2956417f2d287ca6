/*
 * Upper-cases the first character of the attribute value when it is a letter and appends the rest
 * as StringSlicer.j returns it from index 1.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// capitalize()
  /// </summary>
  internal class CapitalizeFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | capitalize()]' desc='Returns the original attribute value with only its first character capitalized.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The attribute value with its first letter capitalized.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      if(StringUtil.vO(strTv)) {
        return "";
      }

      // strTv[0] is read directly, so the value must hold at least one character once it has
      // passed the StringUtil.vO check.
      char first = strTv[0];
      // A leading digit or quote is kept as it is, so "1abc" comes back with its first character
      // unchanged.
      if(char.IsLetter(first)) {
        first = char.ToUpper(first);
      }
      return (first + StringSlicer.j(strTv, 1));
    }
  }
}
