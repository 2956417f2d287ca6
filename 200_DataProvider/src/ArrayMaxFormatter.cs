/*
 * Parses each attribute-array element with DecimalHelper.ParseDecimal, folds the values together
 * through NumericValue.q, and returns the formatted result. An empty array formats NumericValue.Q.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// arraymax()
  /// </summary>
  internal class ArrayMaxFormatter: IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | arraymax()]' desc='Returns the maximum value of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A double value.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTvs">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public string ResolvePath (string[] strTvs, string[] strParams) {
      NumericValue max = NumericValue.Q;
      for( int i = 0; i < strTvs.Length; i++) {
        // An element that StringUtil.vO accepts becomes NumericValue.Q. Text that neither
        // NumericValue nor double.Parse can read throws ParseException and ends the whole
        // evaluation.
        NumericValue value = DecimalHelper.ParseDecimal(strTvs[i], NumericValue.Q);
        // Element 0 seeds max so that the NumericValue.Q starting value never enters the fold.
        // That default survives only when the array is empty.
        if((i == 0)) {
          max = value;
        } else {
          max = max.q(value);
        }
      }
      string ret = DecimalHelper.FormatDecimal(max);
      return ret;        
    }
  }
}
