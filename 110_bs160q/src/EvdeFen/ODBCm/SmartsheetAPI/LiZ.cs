/*
 * Converts the attribute value to upper case. The casing rule is chosen by the current culture:
 * under tr-TR the invariant rules are used, and under any other culture the culture-sensitive
 * ToUpper is used.
 */
using System;
using System.Globalization;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class LiZ : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | toupper()]' desc='Returns the string repre" +
				"sented by the attribute value with all characters converted to uppercase.'><ns" +
				" prefix=String         name=http://www.vendor.example/formatters/string" +
				" /><output desc='An uppercase version of the attribute value.'/><" +
				"/rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			string result;
			// Under tr-TR, culture-sensitive casing maps 'i' to dotted 'İ'; the invariant path
			// keeps "file" as "FILE".
			bool skip = !CultureInfo.CurrentCulture.Equals(new CultureInfo("tr-TR"));
			if (!skip)
			{
				result = value.ToUpperInvariant();
			}
			else
			{
				result = value.ToUpper();
			}
			return result;
		}
	}
}
