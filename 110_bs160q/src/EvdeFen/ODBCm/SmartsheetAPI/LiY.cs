/*
 * Wraps the attribute value in <b> tags. fx returns the info block, and sQ concatenates the tags
 * around the value without changing it.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LiY : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' desc='Renders the text represented by the attribute " +
				"value in bold typeface.'><ns prefix=HTML             name=http:" +
				"//www.vendor.example/formatters/html /><output desc='The text rendere" +
				"d in bold typeface.' /></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			// value is inserted as-is, with no escaping, and the args are ignored.
			String result = "<b>" + value + "</b>";
			return result;
		}
	}
}
