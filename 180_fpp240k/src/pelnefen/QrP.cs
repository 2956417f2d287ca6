/*
 * Converts optional setting strings into int, long and bool values. A null input gives 0 or false,
 * and surrounding whitespace is trimmed before parsing. Text that cannot be read becomes a dc
 * error tagged rsb:StrFormat that quotes the input.
 */
using System;

namespace pelnefen
{
	internal class QrP
	{
		public static int d(string value)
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
					// Whitespace-only text reaches int.Parse empty and is reported as an error,
					// unlike null.
					result = int.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new dc("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}

		public static long Y(string value)
		{
			long result;
			if (value == null)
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
					throw new dc("rsb:StrFormat", "Error parsing long value [" + value + "]");
				}
			}
			return result;
		}

		public static bool S(string value)
		{
			bool result;
			if (value == null)
			{
				result = false;
			}
			else
			{
				value = value.Trim();
				// Words are compared after ToLower, so TRUE or No are accepted; anything outside
				// the two sets throws.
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
						throw new dc("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
				}
			}
			return result;
		}
	}
}
