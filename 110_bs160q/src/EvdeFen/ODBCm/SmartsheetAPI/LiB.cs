/*
 * Keeps only the ASCII letters of a string. sQ scans value one character at a time and appends a–z
 * and A–Z, and fx returns the info block that describes the formatter, with LBL.gV(this) spliced
 * into its title.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LiB : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' desc='Returns only the letters in a string.'><ns prefix" +
				"=String         name=http://www.vendor.example/formatters/string /><output desc='" +
				"A string of letters.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String letters = "";
			Char[] chars = value.ToCharArray();
			int i = 0;
			while (i < chars.Length)
			{
				char ch = chars[i];
				// A character is dropped unless it falls in one of the two ASCII letter ranges, so
				// digits, punctuation and letters such as 'é' are removed; "é-1B" yields "B", and
				// an empty value yields "".
				bool skip = (ch < 'a' || ch > 'z') && (ch < 'A' || ch > 'Z');
				if (!skip)
				{
					letters = letters + ch;
				}
				i++;
			}
			string result = letters;
			return result;
		}
	}
}
