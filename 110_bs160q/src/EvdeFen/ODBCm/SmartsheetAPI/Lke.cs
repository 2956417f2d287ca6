/*
 * Parses a date from the attribute value and formats it with S(outputFormat, true). args[0] is the
 * output format and args[1] the optional input format, and the parse goes through LBL.D with
 * Lpt.Y(). Any exception is rethrown as an Lva carrying LBL.gV(this) and LBL.gM(ex).
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lke : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | toutc([outputformat][, inputformat])]' de" +
				"sc='Returns the date specified by the attribute value converted to UTC and form" +
				"atted as specified by the outputformat parameter if one was provided.'><ns pr" +
				"efix='Date'           name=http://www.vendor.example/formatters/date /" +
				"><input name='outputformat' desc='The optional format specifier. V" +
				"alid specifiers include d (short date pattern), D (long date patter" +
				"n), f (long date/short time pattern), F (long date/time pattern), g" +
				" (general short date/time pattern), G (general short date/long time" +
				" pattern), r or R (RFC1123 pattern), s (sortable date/time pattern)," +
				" t (short time pattern), T (long time pattern), and file (Windows fi" +
				"le time), MM/dd/yy, etc.' default=' ' /><output desc='The date conv" +
				"erted to UTC and formatted as specified.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String inputFormat, outputFormat;
			Lpt date;
			String result;
			try
			{
				inputFormat = null;
				outputFormat = null;
				// A null args is allowed and leaves both formats null, so the parse runs with a
				// null input format.
				bool skip = args == null;
				if (!skip)
				{
					skip = args.Length <= 0;
					if (!skip)
					{
						outputFormat = args[0];
					}
					skip = args.Length <= 1;
					if (!skip)
					{
						inputFormat = args[1];
					}
					// When LBL.BH(outputFormat) is true, the input format takes its place, so args
					// { "", "MM/dd/yy" } formats the output with "MM/dd/yy" as well.
					skip = !LBL.BH(outputFormat);
					if (!skip)
					{
						outputFormat = inputFormat;
					}
				}
				date = LBL.D(value, Lpt.Y(), inputFormat);
				// S receives true as its second argument, and Lkn passes the same value for the
				// current time.
				result = date.S(outputFormat, true);
			}
			catch (Exception ex)
			{
				throw new Lva(LBL.gV(this), LBL.gM(ex));
			}
			return result;
		}
	}
}
