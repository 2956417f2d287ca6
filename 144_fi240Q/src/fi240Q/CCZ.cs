/*
 * Parses configuration strings into int and bool values. Null becomes 0 or false, and unreadable
 * text raises a tW with code rsb:StrFormat.
 */
using System;
namespace fi240Q
{
	internal class CCZ
	{
		/// <summary>
		/// Surrounding whitespace is trimmed, so " 42 " gives 42, while "4x" throws tW.
		/// </summary>
		public static int ia(string value)
		{
			int number;
			bool flag = value == null;
			if (flag)
			{
				number = 0;
			}
			else
			{
				try
				{
					number = int.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new tW("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return number;
		}

		/// <summary>
		/// The value is compared after trimming, and the words are compared in lower case. " Yes "
		/// gives true, "FALSE" gives false, and "maybe" throws tW.
		/// </summary>
		public static bool ii(string value)
		{
			bool result;
			bool flag = value == null;
			if (flag)
			{
				result = false;
			}
			else
			{
				value = value.Trim();
				flag = (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"));
				if (flag)
				{
					result = true;
				}
				else
				{
					flag = (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"));
					if (flag)
					{
						result = false;
					}
					else
					{
						throw new tW("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
				}
			}
			return result;
		}
	}
}
