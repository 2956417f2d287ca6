/*
 * Passes the attribute value to LBL.gJ and returns its result unchanged; fx returns the info
 * block, whose description says leading white space is trimmed.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LkO : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' desc='Trims leading white space from an attrib" +
				"ute.'><ns prefix=String         name=http://www.vendor.example/formatters/" +
				"string /><output desc='The trimmed string.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String result = LBL.gJ(value);
			return result;
		}
	}
}
