/*
 * Counts non-overlapping occurrences of the first parameter in the attribute value by repeated
 * IndexOf searches and returns the count as a string.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// count(substring)
  /// </summary>
  internal class CountSubstringFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The substring to search for in the attribute value.' required='true' /><output desc='The number of occurrences of the substring.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      if(strParams.Length < 1){
        throw new DetailedException(StringUtil.xf(this), "You must set at least one parameter.");
      }

      string substring = strParams[0];
      int count = 0;
      int ret = 0;
      // When StringUtil.vO accepts the substring, the loop never runs and 0 is returned.
      while(!(StringUtil.vO(substring)) && (!((ret = strTv.IndexOf(substring, ret)) == -1))) {
        // The next search starts past the end of each match, so matches never overlap. For
        // example, counting "aa" in "aaaa" gives 2, not 3.
        ret = (ret + substring.Length);
        count++;
      }

      return StringUtil.vx(count);
    }
  }
}
