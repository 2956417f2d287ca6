/*
 * Passes the attribute value to LBL.BO and returns its result unchanged; fx returns the info
 * block, which describes the formatter as URL encoding.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lkd : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | urlencode()]' desc='Converts the attribu" +
				"te value to a URL encoded string.'><ns prefix=HTML             name=" +
				"http://www.vendor.example/formatters/html /><output desc='The result" +
				" of URL encoding.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String result = LBL.BO(value);
			return result;
		}
	}
}
