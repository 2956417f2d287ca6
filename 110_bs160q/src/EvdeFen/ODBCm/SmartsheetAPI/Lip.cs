/*
 * Returns part of the attribute value. The start index comes from LBL.w on args[0] and an optional
 * length from LBL.w on args[1], and the value is returned unchanged when the index is out of
 * range.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lip : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns" +
				" a substring of the attribute value; starts at the index specified by the para" +
				"meter.'><ns prefix=String         name=http://www.vendor.example/formatters/stri" +
				"ng /><input name='index' desc='The zero-based index at which the substring" +
				" starts.' required='true' /><input name='length' desc='The optional le" +
				"ngth of characters from the start index. A substring to the end of the" +
				" string is returned if length is not specified.'/><output desc='The s" +
				"ubstring.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			int index, length;
			String result;
			bool skip = args.Length >= 1;
			if (!skip)
			{
				throw new Lva(LBL.gV(this), "You must set one parameter.");
			}
			index = LBL.w(args[0], 0);
			// Without a second argument the length is -1, and so is the default passed to LBL.w.
			length = args.Length > 1 ? LBL.w(args[1], -1) : -1;
			// An index below zero, or at or past the end, skips the cut, so index 9 on "abc"
			// returns "abc".
			skip = index < 0 || !(value.Length > index);
			if (!skip)
			{
				skip = length >= 0;
				if (!skip)
				{
					value = Lja.O(value, index);
				}
				else
				{
					// The third argument passed to Lja.O is the smaller of value.Length and index
					// + length; index 2 and length 10 on a five-character value give min(5, 12) =
					// 5.
					length = Math.Min(value.Length, index + length);
					value = Lja.O(value, index, length);
				}
			}
			result = value;
			return result;
		}
	}
}
