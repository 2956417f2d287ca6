/*
 * Returns a day-of-week number for a date in the attribute value. An optional input format from
 * args[0] goes with value and Lpt.Y() to LBL.D, one is subtracted from date.F(), and the number is
 * passed to LBL.BJ for the result.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LkS : LBc, Ze
	{
		internal static char[] iK;
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([inputformat])]' desc='Returns the day of the week as" +
				" an integer where Monday is 0 and Sunday is 6.'><ns prefix='Date'          " +
				" name=http://www.vendor.example/formatters/date /><input name='in" +
				"putformat' desc='The optional input format specifier. Default is " +
				"autodetected.'/><output desc='The day of the week as an integer.' /></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String inputFormat;
			Lpt date;
			int day;
			String result;
			try
			{
				inputFormat = null;
				bool skip = args == null || !(args.Length > 0);
				if (!skip)
				{
					inputFormat = args[0];
				}
				date = LBL.D(value, Lpt.Y(), inputFormat);
				// A negative result wraps to 6, so an F() of 0 gives 6 and an F() of 1 gives 0,
				// matching the info text's order in which Monday is 0 and Sunday is 6.
				day = date.F() - 1;
				skip = day >= 0;
				if (!skip)
				{
					day = 6;
				}
				result = LBL.BJ(day);
			}
			catch (Exception ex)
			{
				throw new Lva(LBL.gV(this), LBL.gM(ex));
			}
			return result;
		}
	}
}
