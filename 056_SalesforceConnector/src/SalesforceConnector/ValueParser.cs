/*
 * Converts option strings to int and bool, treating null as 0 or false and throwing
 * ConfigurationError for text that does not parse.
 */
using System;
namespace SalesforceConnector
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
					// Trims first, so ' 42 ' parses as 42.
					result = int.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new ConfigurationError("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}
		public static bool ParseBool(string value)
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
				// Trimmed and case-insensitive: '1', 'yes' and 'true' give true; '0', 'no' and
				// 'false' give false. ' Yes ' is true, while '2' throws.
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
						throw new ConfigurationError("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
				}
			}
			return result;
		}
	}
}
