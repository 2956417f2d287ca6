/*
 * Parses integers and booleans from strings. Null gives 0 or false, input is trimmed, and text
 * that cannot be read throws NotSupportedException2 quoting the value.
 */
namespace DataProviders {
using System;



internal class TypeParser
{
	
	
	public static int ParseInt(string value)
	{
		int result;
		if (value == null)
		{
			result = 0;
		}
		else
		{
			try
			{
				result = int.Parse(value.Trim());
			}
			catch (System.Exception)
			{
				throw new NotSupportedException2("rsb:StrFormat", "Error parsing integer value [" + value + "]");
			}
		}
		return result;
	}
	
	public static bool ParseBool(string value)
	{
		bool result;
		if (value == null)
		{
			result = false;
		}
		else
		{
			value = value.Trim();
			// Accepts 1, yes or true and 0, no or false, with the words in any letter case;
			// anything else throws.
			if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
			{
				result = true;
			}
			else
			{
				if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
				{
					result = false;
				}
				else
				{
					throw new NotSupportedException2("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
				}
			}
		}
		return result;
	}
}
}
