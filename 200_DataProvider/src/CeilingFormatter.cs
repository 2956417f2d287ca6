/*
 * Parses the attribute value with DecimalHelper.ParseDecimal, applies NumericValue.p with
 * arguments 0 and RoundingMode.l, and formats the result. The descriptor title is built from
 * StringUtil.xf(this).
 */
using System;
namespace DataProvider {
  /// <summary>
  /// ceiling()
  /// </summary>
  internal class CeilingFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | " + StringUtil.xf(this) + "()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The smallest integer greater than or equal to the specified attribute value.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      // A value that StringUtil.vO accepts becomes NumericValue.Q. Text that neither NumericValue
      // nor double.Parse can read throws ParseException.
      NumericValue value = DecimalHelper.ParseDecimal(strTv, NumericValue.Q);
      string ret = DecimalHelper.FormatDecimal(value.p(0, RoundingMode.l));
      return ret;
    }
  }
}
