/*
 * Upper-cases the first letter of the text and the first letter after each space, period, double
 * quote, carriage return or line feed. All other characters are copied through s.NM unchanged.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// capitalizeall()
  /// </summary>
  internal class CapitalizeAllFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | capitalizeall()]' desc='Returns the original attribute value with the first character of all words capitalized.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The attribute value with the first letter of all words capitalized.'/></rsb:info>";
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
      SqlBuilder s = new SqlBuilder();
      char[] charCheckArray = strTv.ToCharArray();
      bool capitalizeNext = true;
      for( int i = 0; i < charCheckArray.Length; i++) {
        char ch = charCheckArray[i];
        // A non-letter leaves capitalizeNext set, so in "x (y" the y after the parenthesis is
        // still capitalized. A letter after a character outside the list, such as an apostrophe or
        // hyphen, is left as it is.
        if((capitalizeNext && char.IsLetter(ch))) {
          s.NM(char.ToUpper(ch));
          capitalizeNext = false;
        } else {
          s.NM(ch);
        }
        // The separator test runs after the character has been appended, so the separator is
        // written unchanged and only arms the next letter. For example, "a.b c" becomes "A.B C".
        switch(ch) {
          case ' ':
          case '.':
          case '"':
          case '\r':
          case '\n':
            capitalizeNext = true;
            break;
        }
      }
      return s.ToString();
    }
  }
}
