/*
 * Wraps the attribute value in <i> tags. fx returns the info block, and sQ concatenates the tags
 * around the value without changing it.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lig : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' desc='Renders the text represented by the attribute " +
				"value in italics.'><ns prefix=HTML             name=http://www.v" +
				"endor.example/formatters/html /><output desc='The text rendered in ital" +
				"ic typeface.' /></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			// value is inserted as-is, with no escaping, and the args are ignored.
			String result = "<i>" + value + "</i>";
			return result;
		}
	}
}
