/*
 * Parses each attribute-array element with DecimalHelper.ParseDecimal, folds the values together
 * through NumericValue.A, and returns the formatted result. An empty array formats NumericValue.Q.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// arraymin()
  /// </summary>
  internal class ArrayMinFormatter: IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | arraymin()]' desc='Returns the minimum value of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A double value.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTvs">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public string ResolvePath (string[] strTvs, string[] strParams) {
      NumericValue min = NumericValue.Q;
      for( int i = 0; i < strTvs.Length; i++) {
        NumericValue value = DecimalHelper.ParseDecimal(strTvs[i], NumericValue.Q);
        // Seeding min from element 0 keeps the NumericValue.Q default out of the fold, so it
        // appears only for an empty array.
        if((i == 0)) {
          min = value;
        } else {
          min = min.A(value);
        }
      }
      string ret = DecimalHelper.FormatDecimal(min);
      return ret;        
    }
  }
}
