using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	/// <summary>
	/// Cuts the attribute value to a number of characters taken from LBL.w on args[0], with 1
	/// passed as its second argument. fx describes the required count input, and sQ throws an Lva
	/// when no argument is given.
	/// </summary>
	class Lkv : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | truncate(integer_count)]' desc='Truncates" +
				" the attribute value to the number of characters specified by the parameter.'>" +
				"<ns prefix=String         name=http://www.vendor.example/formatters/st" +
				"ring /><input name='count' desc='The number of characters in the r" +
				"esulting string.' required='true' /><output desc='The truncated st" +
				"ring.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			int count;
			string result;
			bool skip = args.Length >= 1;
			if (!skip)
			{
				throw new Lva(LBL.gV(this), "You must set one parameter.");
			}
			count = LBL.w(args[0], 1);
			// A negative count, or a value no longer than the count, leaves the value unchanged,
			// so "abc" with a count of 5 stays "abc" and with a count of 2 is passed to Lja.O with
			// 0 and 2.
			skip = count < 0 || !(value.Length > count);
			if (!skip)
			{
				value = Lja.O(value, 0, count);
			}
			result = value;
			return result;
		}
	}
}
