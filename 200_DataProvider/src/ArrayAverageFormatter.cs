using System;
namespace DataProvider {
  /// <summary>
  /// arrayaverage()
  /// </summary>
  internal class ArrayAverageFormatter: IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | arrayaverage()]' desc='Returns the average of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A double value.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTvs">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public string ResolvePath (string[] strTvs, string[] strParams) {
      // An empty or blank element parses to NumericValue.Q, so it still counts toward the divisor.
      NumericValue sum = NumericValue.Q;
      for( int i = 0; i < strTvs.Length; i++) {
        sum = sum.F(DecimalHelper.ParseDecimal(strTvs[i], NumericValue.Q));
      }
      // An empty attribute array has no elements to divide by, so it yields NumericValue.Q.
      NumericValue average = strTvs.Length == 0 ? NumericValue.Q : sum.E(NumericValue.Dg(strTvs.Length));
      string ret = DecimalHelper.FormatDecimal(average);
      return ret;        
    }
  }
}
