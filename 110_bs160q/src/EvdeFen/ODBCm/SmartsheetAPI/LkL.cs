/*
 * Trims leading and trailing white space from the attribute value with String.Trim, and fx returns
 * the info block describing the formatter.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LkL : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' desc='Trims leading and trailing white space fr" +
				"om an attribute.'><ns prefix=String         name=http://www.vendor.example" +
				"/formatters/string /><output desc='The trimmed string.'/></rsb:in" +
				"fo>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			// A null value throws NullReferenceException here, and args are ignored.
			String result = value.Trim();
			return result;
		}
	}
}
