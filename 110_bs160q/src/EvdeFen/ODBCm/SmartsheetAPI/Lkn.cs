/*
 * Returns the current time from Lpt.Y(), formatted by S with an optional format from args[0] and
 * true. The attribute value plays no part in the result, and fx lower-cases LBL.gV(this) for the
 * info title.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lkn : LBr, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this).ToLower() + "([outputformat])]' desc='Returns the current" +
				" system UTC date and time.'><ns prefix='Date'           name=http://" +
				"www.vendor.example/formatters/date /><input name='outputformat' desc=" +
				"'The optional format specifier. Valid specifiers include d (short " +
				"date pattern), D (long date pattern), f (long date/short time patte" +
				"rn), F (long date/time pattern),  g(general short date/time pattern" +
				"), G (general short date/long time pattern), r or R (RFC1123 patter" +
				"n), s (sortable date/time pattern), t (short time pattern), T (long" +
				" time pattern), file (Windows file time), MM/dd/yy, etc.' default=" +
				"' ' /><output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/></rs" +
				"b:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			// A null or empty args passes a null format to S.
			string result = Lpt.Y().S(args != null && args.Length > 0 ? args[0] : null, true);
			return result;
		}
	}
}
