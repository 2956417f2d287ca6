/*
 * Turns the attribute value into a lower-case file name. Each of the nine listed characters
 * becomes an underscore, a value longer than 255 characters is passed to Lja.O first, and a value
 * made only of dots is replaced wholesale by underscores.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lii : LBc, Ze
	{
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | tofilename()]' desc='Converts the attrib" +
				"ute value to a valid file name. Replaces invalid characters with an underscore" +
				" (_).'><ns prefix='Path'           name='http://www.vendor.example/formatter" +
				"s/path' /><output desc='A valid file name.'/></rsb:info>";
			return info;
		}
		public override String sQ(String value, String[] args)
		{
			String name = value;
			char[] invalid = { '"', ':', '/', '*', '<', '>', '?', '\\', '|' };
			string result;
			// A null value returns null, and no exception is thrown.
			bool skip = name == null;
			if (!skip)
			{
				// The check is true when nothing is left after removing dots, so ".." becomes "__"
				// and an empty value becomes "".
				skip = name.Replace(".", "") != "";
				if (!skip)
				{
					String underscores = "";
					int i = 0;
					while (i < name.Length)
					{
						underscores = underscores + '_';
						i++;
					}
					result = underscores;
				}
				else
				{
					skip = name.Length <= 255;
					if (!skip)
					{
						name = Lja.O(name, 0, 255);
					}
					String fileName = "";
					// For each character, j stops at its match in invalid; j equal to
					// invalid.Length means no match, so "A:b?" builds "A_b_" and returns "a_b_".
					int j = 0, i = 0;
					while (i < name.Length)
					{
						j = 0;
						while (j < invalid.Length)
						{
							skip = name[i] != invalid[j];
							if (!skip)
							{
								break;
							}
							j++;
						}
						skip = j == invalid.Length;
						if (!skip)
						{
							fileName += "_";
						}
						else
						{
							fileName = fileName + name[i];
						}
						i++;
					}
					result = fileName.ToLower();
				}
			}
			else
			{
				result = null;
			}
			return result;
		}
	}
}
