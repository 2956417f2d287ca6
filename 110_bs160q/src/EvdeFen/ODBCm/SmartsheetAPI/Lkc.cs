/*
 * Passes the attribute value to LBL.BM and returns its result unchanged; fx returns the info
 * block, which describes the formatter as URL decoding.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lkc : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | urldecode()]' desc='Converts the attribute va" +
				"lue to a URL decoded string.'><ns prefix=HTML             name=http://w" +
				"ww.vendor.example/formatters/html /><output desc='The result of URL de" +
				"coding.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String result = LBL.BM(value);
			return result;
		}
	}
}
