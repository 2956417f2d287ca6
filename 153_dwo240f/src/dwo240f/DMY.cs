/*
 * Implements CURRENT_DATE as an RSB formatter. Mr takes an optional format specifier, defaulting
 * to "G", and returns the Af value from Af.gf() formatted with DI.
 */
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMY : DMq, MelmeTro.RSBFormatter
	{

		public string Info()
		{
			string info = "<rsb:info title='CURRENT_DATE()' desc='Returns the current datetime value.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='outputformat' desc='The format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='Returns the current system time stamp.' xs:type='datetime'/></rsb:info>";
			return info;
		}

		public override string Mr(string[] cnt)
		{
			// More than one argument throws. Zero arguments keep the default format, and one
			// argument replaces it.
			if (cnt.Length > 1) {
				throw DuB.c("current_date", "You must set one parameter.");
			}

			// "G" is the general short date/long time specifier listed in Info.
			var frmt = "G";
			if (cnt != null && cnt.Length > 0) {
				frmt = cnt[0];
			}

			// The specifier goes to DI unchecked, so both a standard letter and a custom pattern
			// such as MM/dd/yy reach it as given.
			string tmp = Af.gf().DI(frmt);
			return tmp;
		}
	}
	
}
