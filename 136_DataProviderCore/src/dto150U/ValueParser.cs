/*
 * Converts strings to int, long or bool, returning 0 or false for null and turning any parse
 * failure into an MfP carrying the untrimmed input text.
 */
using System;

namespace dto150U
{
	internal class ValueParser
	{
		public static int ParseInt(string value)
		{
			int result;
			bool flag = value == null;
			if (flag)
			{
				result = 0;
			}
			else
			{
				try
				{
					// Trimming lets " 42 " parse, but empty or whitespace-only text still fails
					// and throws.
					result = int.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new MfP("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}

		public static long ParseLong(string value)
		{
			long result;
			bool flag = value == null;
			if (flag)
			{
				result = 0L;
			}
			else
			{
				try
				{
					result = long.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new MfP("rsb:StrFormat", "Error parsing long value [" + value + "]");
				}
			}
			return result;
		}

		public static bool ParseBool(string value)
		{
			bool result;
			// Unlike the numeric parsers, an empty string yields false instead of throwing.
			bool flag = value == null || value.Length <= 0;
			if (flag)
			{
				result = false;
			}
			else
			{
				value = value.Trim();
				// Words are compared after ToLower, so "YES" or "True" match; whitespace-only
				// input trims to empty, matches nothing and throws below.
				flag = value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true");
				if (flag)
				{
					result = true;
				}
				else
				{
					flag = value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false");
					if (flag)
					{
						result = false;
					}
					else
					{
						throw new MfP("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
				}
			}
			return result;
		}
	}
}
