/*
 * Converts the attribute value into an Ung through Uni.I, with Ung.l() as the second argument, and
 * formats it with Ca. The optional first parameter is passed as the format, and with no parameters
 * Ca receives null.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class Urc : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'>" +
           "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
           "<input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' />" +
           "<output desc='The filetime converted to a valid datetime string.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      try
      {
        Ung dt = Uni.I(a, Ung.l());
        return dt.Ca((b != null && b.Length > 0) ? b[0] : null);
      }
      catch (Exception ex)
      {
        // Any failure in conversion or formatting, whatever its type, is rethrown as UgQ built
        // from Uni.fM(this) and Uni.lP(ex), so callers see a single exception type.
        throw new UgQ(Uni.fM(this), Uni.lP(ex));
      }
    }
  }
}
