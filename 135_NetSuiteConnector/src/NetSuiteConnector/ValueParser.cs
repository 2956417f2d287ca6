/*
 * Converts text to int or bool. Null gives 0 or false, surrounding whitespace is trimmed, and
 * unparseable text raises ConnectorException2 with code rsb:StrFormat, quoting the input.
 */
using System;

namespace NetSuiteConnector
{
	internal class ValueParser 
	{
		public static int ParseInt(string text) 
		{
			int result;

			if(text == null)
			{
				result = 0;
			}
			else
			{
				try
				{
					result = Int32.Parse(text.Trim());
				}
				catch(Exception)
				{
					throw new ConnectorException2("rsb:StrFormat", "Error parsing integer value [" + text + "]");
				}
			}

			return result;
		}

		public static bool ParseBool(string text)
		{
			bool result;

			if(text == null)
			{
				result = false;
			}
			else
			{
				text = text.Trim();

				// Accepts 1, yes or true and 0, no or false, the words in any letter case; input
				// such as "2" or "on" throws.
				if(text.Equals("1") || text.ToLower().Equals("yes") || text.ToLower().Equals("true"))
				{
					result = true;
				}
				else if(text.Equals("0") || text.ToLower().Equals("no") || text.ToLower().Equals("false"))
				{
					result = false;
				}
				else
				{
					throw new ConnectorException2("rsb:StrFormat", "Error parsing boolean value [" + text + "]");
				}
			}

			return result;
		}
	}
}
