/*
 * Finds the first attribute-array element equal to the required first parameter and returns its
 * 1-based position as a string, or -1 when no element matches.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// arrayfind(substring)
  /// </summary>
  internal class ArrayFindFormatter: IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | arrayfind(substring)]' desc='Returns the index at which the string is found in the attribute array. The index is 1 based.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='searchstring' desc='The string to search for in the original value.' required='true' /><output desc='The index at which the string is found.  If the string is not found, -1 is returned.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTvs">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public string ResolvePath (string[] strTvs, string[] strParams) {
      // Only strParams[0] is read, so a call with no parameters raises a DetailedException tagged
      // with StringUtil.xf(this).
      if(strParams.Length < 1){
        throw new DetailedException(StringUtil.xf(this), "You must set one parameter.");
      }

      int i;
      for( i = 0; i < strTvs.Length; i++) {
        // string.Equals is ordinal and case-sensitive, and null elements are skipped. The first
        // match wins, so searching a, b, b for b gives 2.
        if(strTvs[i] != null && strTvs[i].Equals(strParams[0])) {
          return StringUtil.vx(i + 1);
        }
      }
      return StringUtil.vx(-1);
    }
  }
}
