/*
 * Parses every attribute-array element with DecimalHelper.ParseDecimal, folds them into
 * NumericValue.Q through F, and returns the result formatted by DecimalHelper.FormatDecimal.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// arraysum()
  /// </summary>
  internal class ArraySumFormatter: IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | arraysum()]' desc='Returns the sum of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A double value.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTvs">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public string ResolvePath (string[] strTvs, string[] strParams) {
      NumericValue sum = NumericValue.Q;
      // Blank elements contribute the NumericValue.Q default. An unreadable element throws
      // ParseException and fails the whole sum. An empty array returns the formatted starting
      // value.
      for( int i = 0; i < strTvs.Length; i++) {
        sum = sum.F(DecimalHelper.ParseDecimal(strTvs[i], NumericValue.Q));
      }
      string ret = DecimalHelper.FormatDecimal(sum);
      return ret;        
    }
  }
}
