/*
 * Converts strings to int, long or bool, mapping null to zero or false and parse failures to GpX.
 */
namespace dzo150j
{
	internal class ValueParser
	{
		public ValueParser()
		{
		}

		/// <exception cref="GpX">GpX</exception>
		public static int ParseInt(string value)
		{
			int d;
			if (value == null)
			{
				d = 0;
			}
			else
			{
				// The value is trimmed first, so " 42 " parses as 42; empty or whitespace-only
				// input, non-digits and overflow all become GpX.
				try
				{
					d = int.Parse(value.Trim());
				}
				catch (System.Exception)
				{
					throw new GpX("mirorel:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return d;
		}

		/// <exception cref="GpX">GpX</exception>
		public static long ParseLong(string value)
		{
			long d;
			if (value == null)
			{
				d = 0L;
			}
			else
			{
				try
				{
					d = long.Parse(value.Trim());
				}
				catch (System.Exception)
				{
					throw new GpX("mirorel:StrFormat", "Error parsing long value [" + value + "]");
				}
			}
			return d;
		}

		/// <exception cref="GpX">GpX</exception>
		public static bool ParseBool(string value)
		{
			bool b;
			bool d = value != null && value.Length > 0;
			if (!d)
			{
				b = false;
			}
			else
			{
				// Words are matched case-insensitively after trimming, so " Yes " is true;
				// whitespace-only input trims to empty and throws.
				value = value.Trim();
				if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
				{
					b = true;
				}
				else if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
				{
					b = false;
				}
				else
				{
					throw new GpX("mirorel:StrFormat", "Error parsing boolean value [" + value + "]");
				}
			}
			return b;
		}
	}
}
