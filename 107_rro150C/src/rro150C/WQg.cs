/*
 * Returns the current date and time from WIB.h(), formatted by xC with the first parameter, and
 * ignores the attribute value; unlike most formatters here it derives from WIj.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// Date Formatter
	internal class WQg : WIj, Yx {
		public string jD() {
			// The title uses the WIS.Px name in lower case.
			string myFormatString = "<rsb:info title='[rss:attr | " + WIS.Px(this).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public override string OB(string attrValue, string[] p) {
			// With null p or no parameters, xC receives null, so the output format then depends
			// only on xC.
			string output = WIB.h().xC((p != null && p.Length > 0 ? p[0] : null));
			return output;
		} // end OB
	} // end class
} // end namespace
