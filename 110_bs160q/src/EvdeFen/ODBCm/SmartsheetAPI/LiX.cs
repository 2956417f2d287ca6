/*
 * Turns a month number in the attribute value into the English month name. sQ gets an integer from
 * LBL.w with 1 as its second argument and then indexes a fixed table of twelve names.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LiX : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' desc='Returns the name of the month for the number" +
				"ic value specified by the attribute value.'><ns prefix='Date'       " +
				"    name=http://www.vendor.example/formatters/date /><output desc='The name" +
				" of the month.' /></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String[] months = {"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"};
			int month;
			string result;
			month = LBL.w(value, 1);
			// The table is zero-based, so a month of 3 becomes index 2, "March".
			month--;
			// Only indexes 0 to 11 are accepted; a month of 0 or 13 falls outside and the original
			// value is returned unchanged.
			bool skip = month >= 0 && month < months.Length;
			if (!skip)
			{
				result = value;
			}
			else
			{
				result = months[month];
			}
			return result;
		}
	}
}
