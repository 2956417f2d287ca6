/*
 * Parses the attribute-array elements into NumericValues and orders them with
 * DecimalHelper.SortDescending. It returns the formatted middle element, or, for an even count,
 * the two middle elements combined through F and then E with 2.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// arraymedian()
  /// </summary>
  internal class ArrayMedianFormatter: IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | arraymedian()]' desc='Returns the median of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A double value.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTvs">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public string ResolvePath (string[] strTvs, string[] strParams) {
      NumericValue median = NumericValue.Q;
      NumericValue[] values = new NumericValue[strTvs.Length];
      for( int i = 0; ((strTvs != null) && (i < strTvs.Length)); i++) {
        values[i] = DecimalHelper.ParseDecimal(strTvs[i], NumericValue.Q);
      }
      // SortDescending reorders this same array in place and returns it.
      values = DecimalHelper.SortDescending(values);
      int middle;
      // Length 5 gives middle (5 - 1) / 2 = 2. Length 4 gives middle 2 and combines values[1] with
      // values[2]. Length 0 takes neither branch, so median stays NumericValue.Q.
      if(((values.Length % 2) == 1)) {
        middle = ((values.Length - 1) / 2);
        median = values[middle];
      } else if (values.Length > 0) {
        middle = (values.Length / 2);
        median = values[(middle - 1)].F(values[middle]).E(NumericValue.Dg(2));
      }
      string ret = DecimalHelper.FormatDecimal(median);
      return ret;        
    }
  }
}
