/*
 * Returns the current date and time from WIB.h(), formatted by f with the optional output format
 * from args[0] and a true flag. The attribute value plays no part. The class derives from WIj,
 * where the others here derive from WIN.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150Q;
	using rro150s;
	using rro150F;
	using System;

	internal class WPo : WIj, Yx
	{
		public string jD()
		{
			// The title lowercases WIS.Px(this) before embedding it.
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this).ToLower() + "([outputformat])]' desc='Returns the current system UTC date and time.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] args)
		{
			WIB WiDate = WIB.h();
			// Null or empty args pass a null format to f.
			string WiOutputFormat = (args != null && args.Length > 0) ? args[0] : null;
			string WiResult = WiDate.f(WiOutputFormat, true);

			return WiResult;
		}
	}
}
