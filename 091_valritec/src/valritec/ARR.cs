/*
 * Turns the attribute value into a date string: Jh passes the value and AnB.a() to Any.kE, then
 * formats the result with the first parameter.
 */
using System;

namespace valritec
{
	// Outputs the attribute as a date-time format instead of a file time format.
	internal class ARR : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='The filetime converted to a valid datetime string.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters){

			try {
				var date = Any.kE(value, AnB.a());
				// parameters may be null here; both a null and an empty array pass null as the
				// format to d.
				return date.d(parameters!=null&&parameters.Length>0 ? parameters[0] : null);
			} catch (Exception ex){
				// Any failure in converting or formatting is rethrown as Amy carrying Any.Ql(this)
				// and Any.Qa(ex), so callers see a single exception type.
				throw new Amy(Any.Ql(this), Any.Qa(ex));
			}
	}

		public ARR()
		{
	}
    }
}
