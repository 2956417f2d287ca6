/*
 * Converts the attribute value to lower case. Under a current culture of tr-TR the invariant rules
 * are used, and under any other culture the culture-sensitive ToLower is used.
 */
using System;
using System.Globalization;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Liw : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | tolower()]' desc='Returns the string repre" +
				"sented by the attribute value with all characters converted to lowercase.'><ns" +
				" prefix=String         name=http://www.vendor.example/formatters/string" +
				" /><output desc='A lowercase version of the attribute value.'/></r" +
				"sb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			string result;
			// Under tr-TR, culture-sensitive casing maps 'I' to dotless 'ı'; the invariant path
			// keeps "FILE" as "file".
			bool skip = !CultureInfo.CurrentCulture.Equals(new CultureInfo("tr-TR"));
			if (!skip)
			{
				result = value.ToLowerInvariant();
			}
			else
			{
				result = value.ToLower();
			}
			return result;
		}
	}
}
