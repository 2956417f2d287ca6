/*
 * Keeps only the ASCII letters and digits of a string. sQ appends each character that falls in
 * a–z, A–Z or 0–9, and fx returns the info block describing the formatter.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LiU : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' desc='Returns only the alphanumeric characters in a" +
				" string.'><ns prefix=String         name=http://www.vendor.example/formatters/s" +
				"tring /><output desc='An alphanumeric string.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String alphanumeric = "";
			Char[] chars = value.ToCharArray();
			int i = 0;
			while (i < chars.Length)
			{
				char ch = chars[i];
				// A character survives if it falls in any of the three ranges; "é-1B_2" yields
				// "1B2", because 'é', '-' and '_' are outside them.
				bool skip = (ch < 'a' || ch > 'z') && (ch < 'A' || ch > 'Z') && (ch < '0' || ch > '9');
				if (!skip)
				{
					alphanumeric = alphanumeric + ch;
				}
				i++;
			}
			string result = alphanumeric;
			return result;
		}
	}
}
