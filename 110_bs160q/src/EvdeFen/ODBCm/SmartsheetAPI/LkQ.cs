/*
 * Passes the attribute value to LBL.gg and returns its result unchanged; fx returns the info
 * block, whose description says trailing white space is trimmed.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LkQ : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' desc='Trims trailing white space from an attri" +
				"bute.'><ns prefix=String         name=http://www.vendor.example/formatters/" +
				"string /><output desc='The trimmed string.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String result = LBL.gg(value);
			return result;
		}
	}
}
