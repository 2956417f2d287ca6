/*
 * Parses the attribute value into a NumericValue and formats it as currency through a
 * CurrencyFormat built for the en-US culture. The number of decimal places can be set by the first
 * parameter.
 */
using System;
using System.Globalization;
namespace DataProvider {
  /// <summary>
  /// currency([integer_count])
  /// </summary>
  internal class CurrencyFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/><output desc='The original value, formatted as currency.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      // Decimals default to 2, and StringUtil.tk uses the same fallback. A negative value skips
      // the F and H calls and keeps the format's own setting.
      int decimals = 2;
      if((strParams != null) && (strParams.Length > 0)) {
        decimals = StringUtil.tk(strParams[0], 2);
      }
      NumericValue bigDec = DecimalHelper.ParseDecimal(strTv, NumericValue.Q);
      // A CultureInfo created with useUserOverride false ignores user changes to the machine's
      // regional settings, so the output does not vary with those settings.
      CurrencyFormat cVal = CurrencyFormat.r(new CultureInfo("en-US", false));
       if((decimals >= 0)) {
        cVal.F(decimals);
         cVal.H(decimals);
       }
      string q = cVal.g(bigDec);
      return q;
    }
  }
}
