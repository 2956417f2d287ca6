/*
 * Returns the result of Ca on the Ung obtained from Ung.l(), passing args[0] when one is given.
 * USl reuses this class unchanged.
 */
namespace dorvaTor 
{
using System;

internal class USB : UnP, Al {
	public string YB() {
		// Unlike most of the help builders here, this one lowercases the Uni.fM result before
		// placing it in the title.
		string instruction = "<rsb:info title='[rss:attr | " + Uni.fM(this).ToLower() + 
			"([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		// A null or empty args array sends null to Ca. Only args[0] is ever read, and the
		// attribute value itself is not used.
		string c = Ung.l().Ca((args!=null && args.Length > 0)?args[0]:null);
		return c;
	}
}
}
