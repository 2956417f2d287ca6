/*
 * Converts a date in the attribute value to the "file" output form. An optional input format from
 * args[0] is passed with value and Lpt.Y() to LBL.D, and the result is formatted with z("file").
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lik : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a va" +
				"lid datetime to a valid file time value.'><ns prefix='Date'          " +
				" name=http://www.vendor.example/formatters/date /><input name='input" +
				"format' desc='The optional input format specifier. Default is aut" +
				"odetected.'/><output desc='The datetime string converted to a vali" +
				"d file-time string.'/></rsb:info>";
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
				// A null or empty args leaves the input format null.
				bool skip = args == null || !(args.Length > 0);
				if (!skip)
				{
					inputFormat = args[0];
				}
				date = LBL.D(value, Lpt.Y(), inputFormat);
				result = date.z("file");
			}
			catch (Exception ex)
			{
				throw new Lva(LBL.gV(this), LBL.gM(ex));
			}
			return result;
		}
	}
}
