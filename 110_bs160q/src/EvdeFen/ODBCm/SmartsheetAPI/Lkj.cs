/*
 * Returns the year of a date in the attribute value. An optional input format from args[0] is
 * passed with value and Lpt.Y() to LBL.D, and date.V() is passed to LBL.BJ to build the string.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lkj : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([inputformat])]' desc='Returns the year component of" +
				" the date represented by the attribute value.'><ns prefix='Date'      " +
				"     name=http://www.vendor.example/formatters/date /><input name='input" +
				"format' desc='The optional input format specifier. Default is auto" +
				"detected.'/><output desc='The year.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String inputFormat;
			Lpt date;
			String result;
			try
			{
				inputFormat = null;
				// A null or empty args gives a null input format instead of an exception.
				bool skip = args == null || !(args.Length > 0);
				if (!skip)
				{
					inputFormat = args[0];
				}
				date = LBL.D(value, Lpt.Y(), inputFormat);
				result = LBL.BJ(date.V());
			}
			catch (Exception ex)
			{
				throw new Lva(LBL.gV(this), LBL.gM(ex));
			}
			return result;
		}
	}
}
