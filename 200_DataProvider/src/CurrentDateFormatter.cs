/*
 * Ignores the attribute value and returns DateTimeParser.E() rendered by eJ. The first parameter
 * is passed as the output format, or null when none is given. The descriptor title lower-cases
 * StringUtil.xf(this).
 */
using System;
namespace DataProvider {
  /// <summary>
  /// currentDate([outputformat])
  /// </summary>
  internal class CurrentDateFormatter: BooleanFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      // The format specifiers are listed only in this descriptor text. The evaluation passes
      // strParams[0] on without checking it.
      retval = "<rsb:info title='[rss:attr | " + StringUtil.xf(this).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      // A null parameter array and an empty one both fall back to null, so eJ receives no format
      // in either case.
      string ial = DateTimeParser.E().eJ(((strParams != null) && (strParams.Length > 0) ? strParams[0] : null));
      return ial;
    }
  }
}
