/*
 * Parses the attribute value as a date and formats it with f(format, true), the same call WPo
 * makes for the current time. Output and input formats are resolved from args exactly as WEK does.
 * Failures are wrapped the same way as in the other date formatters.
 */
namespace rro150C
{
	using System;
	using rro150k;
	using rro150V;
	using rro150Q;
	using rro150s;
	using rro150F;

	internal class WPt : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | toutc([outputformat][, inputformat])]' desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The date converted to UTC and formatted as specified.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] args)
		{
			try
			{
				string WiFormat = null;
				string WiInputFormat = null;
				// Null args leave both formats null for WIS.c and f.
				if (args != null)
				{
					if (args.Length > 0)
					{
						WiFormat = args[0];
					}

					if (args.Length > 1)
					{
						WiInputFormat = args[1];
					}

					// When WIS.dl holds for the output format, the input format replaces it, so
					// parsing and output share that pattern.
					if(WIS.dl(WiFormat))
					{
						WiFormat = WiInputFormat;
					}
				}

				// WIB.h() is passed along with the value and the input format.
				WIB WiDate = WIS.c(WiString, WIB.h(), WiInputFormat);

				return WiDate.f(WiFormat, true);
			}
			catch (Exception e)
			{
				throw new CodedException(WIS.Px(this), WIS.Pl(e));
			}
		}
	}
}
